/*
 * Setting value shows or hides the on sprite; the value cannot be read back.
 */
using UnityEngine;

public class SimpleToggle : MonoBehaviour
{
    public UISprite on;

    public bool value
    {
        set { on.gameObject.SetActive(value); }
    }
}
