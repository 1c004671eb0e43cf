/*
 * Puts the system text for textId into the label at Start, and again on each ApplyChange call.
 */
using UnityEngine;

public class SystemTextLabel : MonoBehaviour
{
    public SystemTextID textId;
    public UILabel label;

    void Start()
    {
        ApplyChange();
    }

    public void ApplyChange()
    {
        label.text = ConstData.GetSystemText(textId);
    }
}
