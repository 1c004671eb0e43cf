/*
 * Builds one UI root per layer on demand and parents new UI objects under it, resetting their
 * local transform and copying the parent's layer. While it exists, it opens a message box for each
 * ShowMessageBox message. Headline and Menu each load a prefab from Resources under the root on
 * first use, then reuse it. Essentials keeps its first instance across scene loads and destroys
 * any later copies.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIManager : Singleton<UIManager>
{
    /// <summary>
    /// Keyed by layer. An entry whose object was destroyed compares equal to null and is rebuilt by
    /// GetRootObj.
    /// </summary>
    private readonly Dictionary<int, GameObject> roots = new Dictionary<int, GameObject>();

    void Awake()
    {
        Message.AddListener(MessageID.ShowMessageBox, OnShowMessageBox);
    }

    void OnDestroy()
    {
        Message.RemoveListener(MessageID.ShowMessageBox, OnShowMessageBox);
    }

    public GameObject GetRootObj(int layer)
    {
        GameObject root;
        if (!roots.TryGetValue(layer, out root) || root == null)
        {
            root = new GameObject("UI Root");
            root.layer = layer;
            root.AddComponent<UIRoot>();
            root.AddComponent<UIPanel>();
            roots[layer] = root;
        }
        return root;
    }

    public void AddToRoot(GameObject go)
    {
        // Keeps the object's own scale; only its parent, position, rotation and layer are set.
        SetIdentity(GetRootObj(go.layer), go, false);
    }

    public T AddToRoot<T>(int layer) where T : Component
    {
        GameObject go = new GameObject(typeof(T).Name);
        go.layer = layer;
        T component = go.AddComponent<T>();
        // Unlike AddToRoot(GameObject), this path resets the scale to one.
        SetIdentity(GetRootObj(layer), go);
        return component;
    }

    public GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = (GameObject)Instantiate(prefab);
        // Copies the prefab's name, dropping the "(Clone)" suffix Unity adds.
        go.name = prefab.name;
        // A null parent places the copy under the root for the prefab's layer.
        SetIdentity(parent != null ? parent : GetRootObj(prefab.layer), go);
        return go;
    }

    public void SetIdentity(GameObject parent, GameObject child, bool resetScale = true)
    {
        child.transform.parent = parent.transform;
        child.transform.localPosition = Vector3.zero;
        child.transform.localRotation = Quaternion.identity;
        if (resetScale)
        {
            child.transform.localScale = Vector3.one;
        }
        // Only the child's own layer follows the parent; the child's children keep their layers.
        child.layer = parent.layer;
    }

    private void OnShowMessageBox(IMessage msg)
    {
        // The message data must be a MessageBoxContext; any other type throws
        // InvalidCastException.
        MessageBox.Open((MessageBoxContext)msg.Data);
    }
}

public class Headline : MonoBehaviour
{
    public UILabel title;
    public UILabel appendix;
    public UIButton back;
    public UIButton next;
    public UILabel nextLabel;

    /// <summary>
    /// Created lazily through Current. HideAppendix reads this field directly, so it never creates
    /// a headline just to hide it.
    /// </summary>
    private static Headline current;

    void Awake()
    {
        // The buttons only broadcast. The Stage at the front handles the Back and Next messages.
        EventDelegate.Add(back.onClick, delegate { Message.Send(MessageID.Back); });
        EventDelegate.Add(next.onClick, delegate { Message.Send(MessageID.Next); });
    }

    private static Headline Current
    {
        get
        {
            if (current == null)
            {
                GameObject prefab = Resources.Load<GameObject>("Common/Headline");
                // Loaded under the root for the prefab's layer. A destroyed headline compares
                // equal to null and is loaded again.
                current = UIManager.Instance.AddChild(null, prefab).GetComponent<Headline>();
            }
            return current;
        }
    }

    public static void Show(string title, string next, bool showNext)
    {
        Current.title.text = title;
        Current.nextLabel.text = next;
        Current.next.gameObject.SetActive(showNext);
    }

    public static void ShowAppendix(string text)
    {
        Current.appendix.text = text;
        Current.appendix.gameObject.SetActive(true);
    }

    public static void HideAppendix()
    {
        if (current != null)
        {
            current.appendix.gameObject.SetActive(false);
        }
    }
}

public static class Menu
{
    private static GameObject bar;

    public static void Show()
    {
        if (bar == null)
        {
            // Loaded once and reused; if the bar has been destroyed, it is loaded again.
            bar = UIManager.Instance.AddChild(null, Resources.Load<GameObject>("Common/Menu"));
        }
        bar.SetActive(true);
    }

    public static void Hide()
    {
        if (bar != null)
        {
            bar.SetActive(false);
        }
    }
}

public class Essentials : MonoBehaviour
{
    public GameObject sceneTranslation;
    public GameObject loading;

    public static Essentials Instance { get; private set; }

    void Awake()
    {
        // A second copy, such as one from reloading the scene that holds it, destroys itself so
        // that only the first instance survives.
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }
}

public static class AsyncWork
{
    public static void Reset()
    {
    }
}
