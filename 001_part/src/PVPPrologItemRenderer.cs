/*
 * Binds a text input to one prolog string of a wave. Edits write straight back into the shared
 * Prologs list and mark the waves as changed so a save prompt appears.
 */
using UnityEngine;
using Veltetor;
using Veltetor.CSAGA;

public class PVPPrologItemRenderer : ItemRenderer<PVPPrologItemData>
{
    public UIInput input;

    protected override void ApplyChange(PVPPrologItemData data)
    {
        input.value = data.Wave.Prologs[data.Index];
    }

    public void OnInputChange()
    {
        data.Wave.Prologs[data.Index] = input.value;
        Context.Instance.PVPWaves.IsChanged = true;
    }
}
