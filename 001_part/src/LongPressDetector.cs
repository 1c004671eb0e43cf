/*
 * Sends OnLongPress to its own GameObject once a press has lasted one real-time second. Release
 * resets the timer, and firing clears it, so one hold fires only once.
 */
using UnityEngine;

public class LongPressDetector : MonoBehaviour
{
    const float DURATION = 1f;

    float pressTime = -1f;

    void OnPress(bool isPressed)
    {
        pressTime = isPressed ? Time.realtimeSinceStartup : -1f;
    }

    void Update()
    {
        if (pressTime >= 0f && Time.realtimeSinceStartup - pressTime >= DURATION)
        {
            pressTime = -1f;
            gameObject.SendMessage("OnLongPress");
        }
    }
}
