/*
 * Holds the wave list being edited or fought, together with flags that PVPPage and the item
 * renderers read and set. Save sends only the player's own waves to PVPUpdate, and
 * PVPPage.OnPVPUpdate handles the reply. Create builds the list from server waves and numbers each
 * wave by its position.
 */
using Veltetor.CSAGA;
using Veltetor.CSAGA.ConstData;
using Veltetor.CSAGA.Data;
using Veltetor.CSAGA.Internal;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PVPWaves
{
    public List<PVPWaveItemData> List;

    /// <summary>
    /// Waveが編集されているか
    /// </summary>
    public bool IsChanged;

    /// <summary>
    /// 自分で編集したWaveか
    /// </summary>
    public bool IsSelf;

    /// <summary>
    /// シミュレーション中
    /// </summary>
    public bool IsSimulating;

    /// <summary>
    /// シミュレーション終了
    /// </summary>
    public bool IsSimulateComplete;

    public bool IsOverdue;

    public int EditState;

    public void Save()
    {
        // Waves built by Create keep IsSelf false, so opponent waves are never uploaded.
        if (!IsSelf)
        {
            return;
        }
        List<PVPWave> waves = new List<PVPWave>(List.Count);
        foreach (var wave in List)
        {
            // Only the card, prologs and selections are sent, and the lists are shared with the
            // edited wave data rather than copied.
            PVPWave setTarget = new PVPWave();
            setTarget.Card = wave.Card;
            setTarget.Prologs = wave.Prologs;
            setTarget.Selections = wave.Selections;
            waves.Add(setTarget);
        }
        GameSystem.Service.PVPUpdate(waves);
    }

    public static PVPWaves Create(List<PVPWave> source)
    {
        List<PVPWaveItemData> pvpWaveItems = new List<PVPWaveItemData>(5);
        for (int i = 0; i < source.Count; i++)
        {
            var wave = source[i];
            PVPWaveItemData itemData = PVPWaveItemData.Create(wave);
            // The zero-based position feeds Convert's balance lookup (Wave + 1) and the renderer's
            // "WAVE n" label.
            itemData.Wave = i;
            pvpWaveItems.Add(itemData);
        }
        return new PVPWaves()
        {
            List = pvpWaveItems
        };
    }
}
