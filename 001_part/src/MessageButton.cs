using UnityEngine;

// A button that sends its message when clicked.
public class MessageButton : MonoBehaviour
{
    public MessageID messageId;

    void OnClick()
    {
        Message.Send(messageId);
    }
}
