using UnityEngine;

public class LongPressDetector : MonoBehaviour
{
    public float duration = 1f;

    float pressTime = -1f;

    void OnPress(bool isPressed)
    {
        pressTime = isPressed ? Time.realtimeSinceStartup : -1f;
    }

    void Update()
    {
        if (pressTime >= 0f && Time.realtimeSinceStartup - pressTime >= duration)
        {
            pressTime = -1f;
            gameObject.SendMessage("OnLongPress");
        }
    }
}
