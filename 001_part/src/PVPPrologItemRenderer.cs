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
        km.Wave.Prologs[km.Index] = input.value;
        Context.Instance.PVPWaves.IsChanged = true;
    }
}
