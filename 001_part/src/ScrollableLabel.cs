/*
 * The text is stored until ApplyChange, which sets the label and resets the scroll view's
 * position.
 */
using UnityEngine;

public class ScrollableLabel : MonoBehaviour
{
    public UILabel label;
    public UIScrollView scrollView;

    string text;

    public string Text
    {
        set { text = value; }
    }

    public void ApplyChange()
    {
        label.text = text;
        scrollView.ResetPosition();
    }
}
