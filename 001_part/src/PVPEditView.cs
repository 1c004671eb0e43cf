/*
 * Keeps the PVP wave editor in step with the shared selection in Context. PVPEditView fills the
 * list and sends SelectPVPWave; each PVPEditSubView redraws from Context.Instance.PVPWave whenever
 * that message arrives.
 */
using UnityEngine;

public class PVPEditView : MonoBehaviour
{
    public ItemList itemList;

    void Start()
    {
        Rebuild();
        Message.AddListener(MessageID.SelectPVPWave, itemList.ForceRefresh);
    }

    void OnDestroy()
    {
        Message.RemoveListener(MessageID.SelectPVPWave, itemList.ForceRefresh);
    }

    public void Rebuild()
    {
        // The waves are rebuilt from the service's PVP info unless the current set exists and is
        // marked IsSelf.
        if (Context.Instance.PVPWaves == null || !Context.Instance.PVPWaves.IsSelf)
        {
            Context.Instance.PVPWaves = PVPWaves.Create(GameSystem.Service.PVPInfo.Waves);
            Context.Instance.PVPWaves.IsSelf = true;
        }
        // A selection missing from the list falls back to the first wave, so List must hold at
        // least one entry.
        if (!Context.Instance.PVPWaves.List.Contains(Context.Instance.PVPWave))
        {
            Context.Instance.PVPWave = Context.Instance.PVPWaves.List[0];
        }
        itemList.Setup(Context.Instance.PVPWaves.List);
        Message.Send(MessageID.SelectPVPWave);
    }
}

public abstract class PVPEditSubView : View
{
    protected abstract void Refresh(PVPWaveItemData data);

    protected override void Initialize()
    {
        Message.AddListener(MessageID.SelectPVPWave, OnSelectWave);
        // Draws once at start in case a wave was already selected before this listener was added.
        OnSelectWave();
        base.Initialize();
    }

    protected override void OnDestroy()
    {
        Message.RemoveListener(MessageID.SelectPVPWave, OnSelectWave);
        base.OnDestroy();
    }

    private void OnSelectWave()
    {
        if (Context.Instance.PVPWave != null)
        {
            Refresh(Context.Instance.PVPWave);
        }
    }
}
