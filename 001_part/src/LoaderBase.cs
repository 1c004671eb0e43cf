/*
 * Base for components that fetch a reference-counted asset by path and apply it once it is ready.
 * Load asks the subclass's BeginLoad for an IAsset handle; a coroutine then polls that handle
 * every 0.1 s and passes its Content to the subclass's EndLoad. The asset, curPath, isLoading and
 * loadingIcon fields are shared by Load, Unload, OnDestroy and the polling coroutine. The
 * coroutine compares its own handle with the field to tell when a newer load or an unload has
 * superseded it. Loads requested before Start only store the path, and Start then performs them.
 */
using System.Collections;
using UnityEngine;

public abstract class LoaderBase<T> : MonoBehaviour
{
    #region Fields
    public string path;
    private IAsset<T> asset;
    /// <summary>
    /// Set in Start. Until then Load only records the path, because Start will load it.
    /// </summary>
    private bool isStarted;
    private bool isLoading;
    /// <summary>
    /// Path of the held handle. Load compares it so that a repeated request for the same path
    /// reuses the handle instead of loading again.
    /// </summary>
    private string curPath;
    /// <summary>
    /// Spinner shown when loading is slow. It is shared across coroutines, so a newer load reuses
    /// an icon left by an older one instead of creating a second.
    /// </summary>
    private GameObject loadingIcon;
    public bool showLoadingIcon = true;
    #endregion

    #region Properties
    public bool IsLoading
    {
        get
        {
            return isLoading;
        }
    }
    #endregion

    #region Template Method
    /// <summary>
    /// The subclass starts fetching the asset at path and returns its handle. Load calls it only
    /// with a non-empty path, after any previous handle has been released.
    /// </summary>
    protected abstract IAsset<T> BeginLoad(string path);
    #endregion

    #region Methods
    protected virtual void Start()
    {
        isStarted = true;

        if (string.IsNullOrEmpty(path))
        {
            return;
        }

        Load(path);
    }

    [ContextMenu("LoadAsset")]
    public void Load()
    {
        Load(path);
    }

    public void Load(string path)
    {
        this.path = path;

        if (!isStarted)
        {
            return;
        }

        // For the same path, nothing happens while it is still loading, because the running
        // coroutine will apply the content; once finished, EndLoad is called again with the cached
        // content. For a different path, the old handle is released first.
        if (asset != null)
        {
            if (curPath == path)
            {
                if (!isLoading)
                {
                    EndLoad(asset.Content);
                }
                return;
            }
            else
            {
                asset.DecreaseReferenceCount();
                asset = null;
            }
        }

        // An empty path leaves nothing held, but EndLoad is not called, so whatever the subclass
        // last applied stays.
        if (string.IsNullOrEmpty(path))
        {
            return;
        }

        // The handle and curPath are set before the coroutine starts, so the coroutine's first
        // comparison with this.asset sees its own handle.
        asset = this.BeginLoad(path);
        curPath = path;
        this.BeginLoad();
    }

    /// <summary>
    /// Releases the handle and calls EndLoad with default(T). Clearing isLoading turns any later
    /// OnLoadEnd into a no-op, and a running poll then finds the field null.
    /// </summary>
    public void Unload()
    {
        if (asset != null)
        {
            asset.DecreaseReferenceCount();
        }

        asset = null;
        EndLoad(default(T));
        isLoading = false;
    }

    private void BeginLoad()
    {
        isLoading = true;
        Coroutine.Start(this.WaitForLoadComplete(asset));
    }

    private void OnLoadEnd(T content)
    {
        if (isLoading)
        {
            EndLoad(content);
        }
    }

    private IEnumerator WaitForLoadComplete(IAsset<T> asset)
    {
        int retryCount = 0;
        // Widget on this object. It is disabled while the spinner shows and re-enabled when the
        // load ends or is cancelled.
        UIWidget origin = GetComponent<UIWidget>();
        yield return new WaitForEndOfFrame();

        while (true)
        {
            // Another Load replaced the handle, or Unload or OnDestroy cleared it. This coroutine
            // tidies the widget and spinner only when the handle was cleared; on replacement it
            // leaves them to the newer coroutine.
            if (asset != this.asset)
            {
                if (this.asset == null)
                {
                    if (origin != null)
                    {
                        origin.enabled = true;
                    }

                    if (loadingIcon != null)
                    {
                        Destroy(loadingIcon);
                        loadingIcon = null;
                    }
                }
                yield break;
            }

            if (asset.IsComplete)
            {
                break;
            }

            // Counts incomplete polls. The first poll runs after one frame and later polls are 0.1
            // s apart, so the fifth comes about 0.4 s after the first. Because the test is ==,
            // content is cleared and the spinner created once per load rather than on every later
            // poll.
            if (++retryCount == 5)
            {
                this.OnLoadEnd(default(T));

                if (showLoadingIcon && loadingIcon == null)
                {
                    loadingIcon = CreateLoadingIcon(origin);
                    Singleton<UIManager>.Instance.SetIdentity(gameObject, loadingIcon, false);

                    // Without a UIRect here, the icon gets its own UIPanel with the depth of the
                    // nearest panel found above it.
                    if (gameObject.GetComponent<UIRect>() == null)
                    {
                        var panel = NGUITools.FindInParents<UIPanel>(loadingIcon);

                        if (panel != null)
                        {
                            loadingIcon.AddComponent<UIPanel>().depth = panel.depth;
                        }
                    }
                }

                if (origin != null)
                {
                    origin.enabled = false;
                }
            }

            yield return new WaitForSeconds(0.1f);
        }

        // The load finished: restore the widget, remove any spinner, apply the content, then mark
        // loading as done.
        if (loadingIcon != null)
        {
            if (origin != null)
            {
                origin.enabled = true;
            }

            Destroy(loadingIcon);
            loadingIcon = null;
        }
        else if (origin != null)
        {
            origin.enabled = true;
        }

        OnLoadEnd(asset.Content);
        isLoading = false;
    }

    protected virtual void EndLoad(T content)
    {
        // Nothing todo.
    }

    /// <summary>
    /// Releases the handle so that a destroyed component no longer references the asset; a poll
    /// still running sees a cleared field.
    /// </summary>
    protected virtual void OnDestroy()
    {
        if (asset != null)
        {
            asset.DecreaseReferenceCount();
        }

        asset = null;
        isLoading = false;
    }

    private GameObject CreateLoadingIcon(UIWidget origin)
    {
        GameObject loadingIcon = new GameObject();
        loadingIcon.name = "loading_icon";
        UISprite sprite = loadingIcon.AddComponent<UISprite>();
        sprite.atlas = Resources.Load<UIAtlas>("Atlases/UI_COMMON/UI_COMMON");
        sprite.spriteName = "loading";
        sprite.MakePixelPerfect();

        if (origin != null)
        {
            sprite.depth = origin.depth;
            // The sprite is shrunk to a square on the widget's shorter side. A 64x40 widget with
            // an 80x80 sprite gives 40x40, while a sprite that already fits keeps its
            // pixel-perfect size.
            int len = Mathf.Min(origin.width, origin.height);
            if (len < sprite.width || len < sprite.height)
            {
                sprite.width = len;
                sprite.height = len;
            }
        }

        var clock = TweenClock.Begin(loadingIcon, 1, 360);
        clock.style = UITweener.Style.Loop;

        return loadingIcon;
    }
    #endregion
}
