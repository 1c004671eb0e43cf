using UnityEngine;

// Shows its "on" sprite while the value is true.
public class SimpleToggle : MonoBehaviour
{
    public UISprite on;

    public bool value
    {
        set { on.gameObject.SetActive(value); }
    }
}
