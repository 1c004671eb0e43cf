/*
 * Loads a prefab by path through ResourceManager and, once it is ready, instantiates it as a child
 * of this object, replacing the previous instance.
 */
using UnityEngine;

public class PrefabLoader : LoaderBase<GameObject>
{
    #region Fields
    public GameObject prefabInst;
    #endregion

    #region Overrides
    protected override IAsset<GameObject> BeginLoad(string path)
    {
        // The old instance is destroyed as soon as a new load begins, not when it finishes.
        if (prefabInst != null)
        {
            NGUITools.Destroy(prefabInst);
            prefabInst = null;
        }

        return Singleton<ResourceManager>.Instance.LoadPrefab(path);
    }

    protected override void EndLoad(GameObject content)
    {
        if (content == null)
        {
            return;
        }

        prefabInst = Singleton<UIManager>.Instance.AddChild(gameObject, content);
    }
    #endregion
}
