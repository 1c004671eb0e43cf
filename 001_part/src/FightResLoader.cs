/*
 * Loads FX prefabs and textures through ResourceManager and pools FX instances by name. BatchLoad
 * registers each asset once and counts completions through LoadFXComplete and LoadCardComplete.
 * When all FX have reported, it creates one inactive pooled instance per loaded prefab, and
 * AllComplete waits for the textures before invoking the stored callback. PlayFX and FlyFX take a
 * pooled instance or create one, RecycleFX returns it to its queue, and OnDestroy releases a
 * reference on every registered asset.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class FightResLoader : MonoBehaviour
{
    /// <summary>
    /// FXResourceDict and FXCacheDict gain keys together, so every registered FX name has a queue.
    /// </summary>
    Dictionary<string, IAsset<GameObject>> FXResourceDict = new Dictionary<string, IAsset<GameObject>>();
    Dictionary<string, IAsset<Texture2D>> TextureDict = new Dictionary<string, IAsset<Texture2D>>();
    Dictionary<string, Queue<FXController>> FXCacheDict = new Dictionary<string, Queue<FXController>>();

    public GameObject fxPanel;
    int FXTotalCount = 0;
    int FXCompletedCount = 0;
    int TexTotalCount = 0;
    int TexCompletedCount = 0;
    Action LoadCallback;
    #region preload
    public void Preload(string fx)
    {
        List<string> fxList = new List<string>();
        fxList.Add(fx);
        List<string> texList = new List<string>();
        // Preloads one FX with no textures; the empty callback means nothing runs when it
        // finishes.
        BatchLoad(delegate () { }, fxList, texList);
    }

    public void BatchLoad(System.Action callback, List<string> lstFX, List<string> lstTex)
    {
        Debug.Log("FightResLoader BatchLoad");
        // The callback and counters exist once per loader, and a new batch resets them for any
        // loads still pending.
        LoadCallback = callback;
        FXTotalCount = lstFX.Count;
        TexTotalCount = lstTex.Count;
        FXCompletedCount = 0;
        TexCompletedCount = 0;
        if (FXTotalCount == 0)
        {
            // With no FX, completion depends only on the textures.
            StartCoroutine(AllComplete());
        }
        else
        {
            for (int i = 0; i < lstFX.Count; i++)
            {
                var _key = lstFX[i];
                if (!FXResourceDict.ContainsKey(_key))
                {
                    IAsset<GameObject> go = ResourceManager.Instance.LoadPrefab("FX/" + _key, LoadFXComplete);
                    FXResourceDict.Add(_key, go);
                    FXCacheDict.Add(_key, new Queue<FXController>());
                }
                else
                {
                    // An already registered name counts as complete at once; duplicates within
                    // lstFX land here too, because the first occurrence was just added.
                    LoadFXComplete(null);
                }
            }
        }
        for (int i = 0; i < lstTex.Count; i++)
        {
            var _key = lstTex[i];
            if (!TextureDict.ContainsKey(_key))
            {
                var t = ResourceManager.Instance.LoadTexture(_key, LoadCardComplete);
                TextureDict.Add(_key, t);
            }
            else
            {
                LoadCardComplete(null);
            }
        }
    }

    void LoadFXComplete(IAsset<GameObject> asset)
    {
        FXCompletedCount++;
        if (FXCompletedCount == FXTotalCount)
        {//load compelte
            Debug.Log("FightResLoader Load FX Complete");
            // This loop covers every registered FX, not only this batch, so each completed batch
            // adds another pooled instance for every loaded prefab.
            foreach (var kvp in FXResourceDict)
            {
                var item = kvp.Value.Content;
                if (item != null)
                {
                    FXController ctrl = NGUITools.AddChild(gameObject, item).GetComponent<FXController>();
                    NGUITools.SetActive(ctrl.gameObject, false);
                    ctrl.FXName = kvp.Key;
                    if (FXCacheDict.ContainsKey(ctrl.FXName))
                    {
                        FXCacheDict[ctrl.FXName].Enqueue(ctrl);
                    }
                    else
                    {
                        Queue<FXController> q = new Queue<FXController>();
                        q.Enqueue(ctrl);
                        FXCacheDict.Add(ctrl.FXName, q);
                    }
                }
            }
            StartCoroutine(AllComplete());

        }
    }

    void LoadCardComplete(IAsset<Texture2D> asset)
    {
        TexCompletedCount++;
    }

    IEnumerator AllComplete()
    {
        while (TexCompletedCount < TexTotalCount)
        {
            yield return 0;
        }
        // Invoked once the texture count reaches its total.
        LoadCallback();
    }
    #endregion
    #region public method
    public FXController PlayFX(string fxName, Vector3 pos, GameObject parent = null)
    {
        GameObject p = parent;
        // Without a parent, effects go under fxPanel.
        if (p == null)
            p = fxPanel;
        var ctrl = GetFX(fxName);
        if (ctrl != null)
        {
            ctrl.transform.parent = p.transform;
            ctrl.transform.localPosition = pos;
            NGUITools.SetActive(ctrl.gameObject, true);
            ctrl.Play(this);
        }
        return ctrl;
    }

    public FXController FlyFX(string fxName, Vector3 pos, GameObject parent, GameObject target, float duration, bool upToDown)
    {
        GameObject p = parent;
        if (p == null)
            p = fxPanel;
        var ctrl = GetFX(fxName);
        if (ctrl != null)
        {
            ctrl.transform.parent = p.transform;
            ctrl.transform.localPosition = pos;
            // Assigning Transform.parent keeps the world position, so the instance starts at pos
            // in parent's space but is then a child of target for Fly.
            ctrl.transform.parent = target.transform;
            NGUITools.SetActive(ctrl.gameObject, true);
            ctrl.Play(this);
            ctrl.Fly(duration, upToDown);
        }
        return ctrl;
    }

    FXController GetFX(string fxName)
    {
        if (FXResourceDict.ContainsKey(fxName))
        {
            var queue = FXCacheDict[fxName];
            if (queue.Count > 0)
            {
                // Pooled instances come back inactive from RecycleFX or the batch warm-up; callers
                // activate them.
                return queue.Dequeue();
            }
            else
            {
                var obj = FXResourceDict[fxName].Content;
                if (obj != null)
                {
                    FXController ctrl = NGUITools.AddChild(gameObject, obj).GetComponent<FXController>();
                    ctrl.FXName = fxName;
                    return ctrl;
                }
                else
                {
                    Debug.Log("FX " + fxName + " is null");
                    return null;
                }
            }
        }
        else
        {
            // An unknown name is registered here without a callback, and this request returns
            // null, so the first request for an unloaded FX shows nothing.
            Load(fxName);
            return null;
        }
    }

    void Load(string fxName)
    {
        if (!FXResourceDict.ContainsKey(fxName))
        {//不在列表里，重新Load；;
            IAsset<GameObject> go = ResourceManager.Instance.LoadPrefab("FX/" + fxName);
            FXResourceDict.Add(fxName, go);
            FXCacheDict.Add(fxName, new Queue<FXController>());
        }
    }

    public void RecycleFX(FXController ctrl)
    {
        NGUITools.SetActive(ctrl.gameObject, false);
        ctrl.transform.parent = transform;
        // Throws KeyNotFoundException if FXName was never registered with this loader.
        Queue<FXController> q = FXCacheDict[ctrl.FXName];
        q.Enqueue(ctrl);
    }

    public Texture2D GetTexture(string name)
    {
        Texture2D t = null;

        // Returns null for names never requested through BatchLoad.
        if (TextureDict.ContainsKey(name))
        {
            t = TextureDict[name].Content;
        }
        return t;
    }
    #endregion
    void OnDestroy()
    {
        var iter = TextureDict.Values.GetEnumerator();
        while (iter.MoveNext())
        {
            IAsset<Texture2D> v = iter.Current;
            v.DecreaseReferenceCount();

        }
        var fxIter = FXResourceDict.Values.GetEnumerator();
        while (fxIter.MoveNext())
        {
            fxIter.Current.DecreaseReferenceCount();
        }
    }
}
