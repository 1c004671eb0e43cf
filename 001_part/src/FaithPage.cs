/*
 * Drives the faith page: a progress bar for material accrued since the last claim, four production
 * slots and the material counters. Initialize subscribes to the service's faith events and
 * requests info; OnFaithInfo then builds the slots and completes initialization. A claim's
 * per-item diff is split into chunks of at most 10, which fly as FX to their counters in random
 * interleaved order while each counter ticks upward. Refresh then redraws everything, and
 * OnDestroy unsubscribes the same four handlers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Veltetor;
using Veltetor.CSAGA;
using Veltetor.CSAGA.UI;
using MathUtils = Veltetor.MathUtils;
using Faith = Veltetor.CSAGA.Calc.Faith;

public class FaithPage : Stage 
{
    public ItemList itemList;
    public Item[] mtrlList;
    public FightResLoader fx;
    public GameObject emitObj;
    public UIProgressBar progressBar;
    public UIWidget claimTip;

    private float max;
    private float current;
    private bool allowClaim;

    protected override void Initialize()
    {
        // Material accrued from DateTime.MinValue to now is the full-bar denominator used by
        // Update.
        max = Faith.MaterialCount(DateTime.MinValue, GameSystem.Service.CurrentTime, 0f);
        fx.Preload("BulletFX");
        GameSystem.Service.OnFaithUpdate += OnFaithUpdate;
        GameSystem.Service.OnFaithInfo += OnFaithInfo;
        GameSystem.Service.OnFaithEndProduce += OnFaithEndProduce;
        GameSystem.Service.OnFaithClaim += OnFaithClaim;
        GameSystem.Service.GetFaithInfo();

    }

    protected override void OnDestroy()
    {
        if (GameSystem.IsAvailable)
        {
            GameSystem.Service.OnFaithUpdate -= OnFaithUpdate;
            GameSystem.Service.OnFaithInfo -= OnFaithInfo;
            GameSystem.Service.OnFaithEndProduce -= OnFaithEndProduce;
            GameSystem.Service.OnFaithClaim -= OnFaithClaim;
        }
        base.OnDestroy();
    }

    void Update()
    {
        if (GameSystem.Service.FaithInfo == null)
        {
            return;
        }
        current = Faith.MaterialCount(GameSystem.Service.FaithInfo.ClaimTime, GameSystem.Service.CurrentTime, 0f);
        float target = current / max;
        float delta = Time.deltaTime;

        if (progressBar.value < target)
        {
            // The bar moves one unit per second toward target: with value 0.48, target 0.5 and
            // delta 0.016 it reaches 0.496, and the snap below sets it to 0.5.
            progressBar.value += delta;
        }
        else if (progressBar.value > target)
        {
            progressBar.value -= delta;
        }
        else
        {
            // Once the bar sits on target, the frame ends here, before the claim check.
            return;
        }

        if (Mathf.Abs(progressBar.value - target) < delta)
        {
            progressBar.value = target;
        }

        // A claim needs at least one whole unit accrued; the tip fades over 0.5 s only when this
        // flag flips.
        bool newValue = current >= 1;
        if (newValue == allowClaim)
        {
            return;
        }
        allowClaim = newValue;
        TweenAlpha.Begin(claimTip.gameObject, 0.5f, allowClaim ? 1 : 0);
    }

    private void OnClick()
    {
        // Refreshes allowClaim first, so a click is judged against the current accrual.
        Update();
        if (!allowClaim)
        {
            return;
        }
        Message.Send(MessageID.PlaySound, SoundID.BATTLE_HEAL);
        GameSystem.Service.FaithClaim();
    }

    void OnFaithClaim(Dictionary<int, ValuePair> diff)
    {
        if (diff == null)
        {
            return;
        }

        //Generate Objs
        List<Queue<EmitObj>> objs = new List<Queue<EmitObj>>(ConstData.Tables.FaithItemIDs.Count);
        // mtrlList[i] is paired with FaithItemIDs[i], as in Refresh; items missing from diff get
        // no queue.
        for (int i = 0; i < ConstData.Tables.FaithItemIDs.Count; i++)
        {
            int mID = ConstData.Tables.FaithItemIDs[i];
            ValuePair pair = null;
            if (diff.TryGetValue(mID, out pair))
            {
                objs.Add(Generate(mtrlList[i], pair));
            }
        }

        //Emit

        StartCoroutine(Emit(objs));
    }


    class EmitObj
    {
        public Item Item;
        public ValuePair Diff;
        public bool IsFirst;
        public bool IsLast;
    }

    Queue<EmitObj> Generate(Item item, ValuePair diff)
    {
        Queue<EmitObj> q = new Queue<EmitObj>();
        int origin = ((ValuePair<int>)diff).OriginValue;
        while (true)
        {
            // Chunks span at most 10 units: 3 to 25 yields (3,13), (13,23), (23,25), with the
            // first flagged IsFirst and the last IsLast. An unchanged or lower NewValue yields a
            // single chunk that is both.
            int newValue = Mathf.Min(origin + 10, ((ValuePair<int>)diff).NewValue);
            var obj = new EmitObj
            {
                Item = item,
                Diff = ValuePair.Create(origin, newValue),
            };
            if (q.Count == 0)
            {
                obj.IsFirst = true;
            }
            q.Enqueue(obj);
            if (newValue >= ((ValuePair<int>)diff).NewValue)
            {
                obj.IsLast = true;
                break;
            }
            origin = newValue;
        }
        return q;
    }

    IEnumerator Emit(List<Queue<EmitObj>> list)
    {
        while (list.Count > 0)
        {
            // A random queue is picked each step, which interleaves items while keeping each
            // item's chunks in order.
            int index = MathUtils.Random.Next(list.Count);
            Queue<EmitObj> queue = list[index];
            EmitObj obj = queue.Dequeue();
            if (queue.Count == 0)
            {
                list.Remove(queue);
            }
            StartCoroutine(UpdateCount(obj));
            fx.FlyFX("BulletFX",
                new Vector3(
                    MathUtils.Random.Next(-80, 80),
                    MathUtils.Random.Next(30, 70)),
                gameObject,
                obj.Item.gameObject,
                0.3f,
                false);
            // Launches are spaced 0.03 to 0.09 s apart; the final 0.3 s wait matches the 0.3 s
            // flight before Refresh rebuilds the slots and counters.
            yield return new WaitForSeconds(0.03f + (float)(MathUtils.Random.NextDouble() * 0.06f));
        }
        yield return new WaitForSeconds(0.3f);
        Refresh();
    }
    IEnumerator UpdateCount(EmitObj obj)
    {
        if (obj.IsFirst)
        {
            // Only the first chunk waits out the 0.3 s flight; later chunks of the same item start
            // counting at once.
            yield return new WaitForSeconds(0.3f);
        }
        obj.Item.count.fontSize = 28;
        obj.Item.count.color = Color.yellow;
        while (true)
        {
            // The label text is the running total, so overlapping chunks of one item share
            // progress through it and each stops at its own NewValue; the text must parse as an
            // int.
            int origin = int.Parse(obj.Item.count.text);
            if (origin < ((ValuePair<int>)obj.Diff).NewValue)
            {
                obj.Item.count.text = (origin + 1).ToString();
                yield return new WaitForSeconds(0.025f);
            }
            else
            {
                break;
            }
        }
        if (obj.IsLast)
        {
            yield return new WaitForSeconds(0.1f);
            obj.Item.count.fontSize = 24;
            obj.Item.count.color = Color.white;
            obj.Item.ApplyChange();
        }
    }

    void OnFaithEndProduce(int dropId)
    {
        QuestDrop.Show(dropId);
    }

    void OnFaithInfo()
    {
        Refresh();
        InitializeComplete();
    }

    void OnFaithUpdate()
    {
        Refresh();
    }

    void Refresh()
    {
        List<FaithItemData> list = new List<FaithItemData>(ConstData.Tables.FaithItemIDs.Count);
        // There are always four slots, whatever the table size; a slot with no matching record
        // keeps Origin null.
        for (int i = 0; i < 4; i++)
        {
            FaithItemData data = new FaithItemData() { Index = i };
            data.Origin = GameSystem.Service.FaithInfo.List.Find(o => o.Index == i);
            list.Add(data);
        }
        itemList.Setup(list);

        for (int i = 0; i < mtrlList.Length; i++)
        {
            int mID = ConstData.Tables.FaithItemIDs[i];
            var item = mtrlList[i];
            item.ItemID = mID;
            item.Count = -1;
            item.ApplyChange();
        }
    }
}
