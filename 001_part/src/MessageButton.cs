using UnityEngine;

// A button that sends its message.
public class MessageButton : MonoBehaviour
{
    public MessageID messageId;

    void OnClick()
    {
        Message.Send(messageId);
    }
}
