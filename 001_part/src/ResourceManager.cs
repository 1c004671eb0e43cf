/*
 * Caches loaded resources by path with a reference count. Every public load goes through Load,
 * which reuses a cached asset of the same type or loads it synchronously with Resources.Load. Load
 * then adds one reference and calls the callback before returning. DecreaseReferenceCount drops
 * the cache entry when the count reaches zero, so the next load fetches the resource again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public interface IAsset<T>
{
    T Content { get; }
    bool IsComplete { get; }
    void DecreaseReferenceCount();
}

public class ResourceManager : Singleton<ResourceManager>
{
    private class Asset<T> : IAsset<T> where T : UnityEngine.Object
    {
        public T Content { get; set; }
        public bool IsComplete { get; set; }
        public int References;
        public string Path;
        public ResourceManager Owner;

        public void DecreaseReferenceCount()
        {
            // Example: two loads of one path give a count of 2; the first release leaves 1, and
            // the second removes the entry.
            if (--References <= 0)
            {
                Owner.assets.Remove(Path);
            }
        }
    }

    private readonly Dictionary<string, object> assets = new Dictionary<string, object>();

    public IAsset<GameObject> LoadPrefab(string path, Action<IAsset<GameObject>> onComplete = null)
    {
        return Load(path, onComplete);
    }

    public IAsset<Texture2D> LoadTexture(string path, Action<IAsset<Texture2D>> onComplete = null)
    {
        return Load(path, onComplete);
    }

    public void LoadTexture(string path, UITexture target)
    {
        LoadTexture(path, delegate(IAsset<Texture2D> asset)
        {
            // A null or destroyed target is skipped.
            if (target != null)
            {
                target.mainTexture = asset.Content;
            }
        });
    }

    public void PreloadTexture(string path, Action<IAsset<Texture2D>> onComplete)
    {
        LoadTexture(path, onComplete);
    }

    public IAsset<UIAtlas> LoadAtlas(string path)
    {
        return Load<UIAtlas>(path, null);
    }

    public void CreatePrefabInstance(string path, Action<GameObject> onCreated)
    {
        CreatePrefabInstance(null, path, onCreated);
    }

    public void CreatePrefabInstance(GameObject parent, string path, Action<GameObject> onCreated = null)
    {
        LoadPrefab(path, delegate(IAsset<GameObject> asset)
        {
            // A missing prefab creates nothing, and onCreated is not called.
            if (asset.Content == null)
            {
                return;
            }
            GameObject go = UIManager.Instance.AddChild(parent, asset.Content);
            // The instance keeps no reference to the prefab, so the prefab's reference is released
            // right after instancing.
            asset.DecreaseReferenceCount();
            if (onCreated != null)
            {
                onCreated(go);
            }
        });
    }

    private IAsset<T> Load<T>(string path, Action<IAsset<T>> onComplete) where T : UnityEngine.Object
    {
        object cached;
        Asset<T> asset;
        // An entry cached under another type is not reused; a new asset replaces it in the
        // dictionary.
        if (assets.TryGetValue(path, out cached) && cached is Asset<T>)
        {
            asset = (Asset<T>)cached;
        }
        else
        {
            asset = new Asset<T>();
            asset.Path = path;
            asset.Owner = this;
            asset.Content = Resources.Load<T>(path);
            asset.IsComplete = true;
            // A failed load is still cached and marked complete, with a null Content.
            if (asset.Content == null)
            {
                Debug.LogWarning("No asset at " + path);
            }
            assets[path] = asset;
        }
        asset.References++;
        if (onComplete != null)
        {
            onComplete(asset);
        }
        return asset;
    }
}
