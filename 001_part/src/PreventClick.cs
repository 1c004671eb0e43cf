/*
 * Clears the current touch's click notification when a press ends after a drag has started, so
 * that touch produces no click.
 */
using UnityEngine;

/// <summary>
/// ButtonがDragScrollViewの場合に、ドラッグ操作の時だけ効かなくする
/// </summary>
public class PreventClick : MonoBehaviour
{
    void OnPress(bool isPressed)
    {
        if (!isPressed && UICamera.currentTouch.dragStarted)
        {
            UICamera.currentTouch.clickNotification = UICamera.ClickNotification.None;
        }
    }
}
