/*
 * Clicking the object sends the message ID set on this component.
 */
using UnityEngine;

public class MessageButton : MonoBehaviour
{
    public MessageID messageId;

    void OnClick()
    {
        Message.Send(messageId);
    }
}
