/*
 * Shows message boxes built from a MessageBoxContext: the static Show and ShowConfirmWindow
 * helpers fill a context and call Open, which builds the prefab and binds the context to its
 * MessageBox. Bind sets the title and text and adds one button per SystemTextID. A button click,
 * or a background click when enableCloseByClick is set, ends in Close, which destroys the window
 * and passes the button index, or -1 for the background, to callback. SubmitWindow lets subclasses
 * refuse a confirm and wait before closing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Veltetor.CSAGA;

public enum ButtonColor
{
    None,
    Green,
    Red,
}

public class MessageBoxContext
{
    public string prefab;
    public string text;
    public SystemTextID[] buttons;
    public object[] args;
    public Action<int> callback;
    public string title;
    public UIWidget.Pivot pivot = UIWidget.Pivot.Center;
    public int width;
    public int height;
    public ButtonColor[] colors;
    public bool enableCloseByClick;

    /// <summary>
    /// Unlike Show, this only fills a context for a given prefab with its args and opens nothing.
    /// </summary>
    public static MessageBoxContext Create(string prefab, params object[] args)
    {
        MessageBoxContext context = new MessageBoxContext();
        context.prefab = prefab;
        context.text = string.Empty;
        context.buttons = new SystemTextID[0];
        context.args = args;
        return context;
    }
}

public class Window : MessageBoxContext
{
}

public class MessageBox : UIBase
{
    public const string DEFAULT_PREFAB = "Common/MessageBox";

    public UILabel titleLabel;
    public UILabel contentLabel;
    protected MessageBoxContext context;
    private readonly List<UIButton> buttonList = new List<UIButton>();
    private bool closing;

    public static MessageBoxContext Show(SystemTextID textId, params object[] args)
    {
        return Show(DEFAULT_PREFAB, ConstData.GetSystemText(textId, args));
    }

    public static MessageBoxContext Show(string text, params SystemTextID[] buttons)
    {
        return Show(DEFAULT_PREFAB, text, buttons);
    }

    public static MessageBoxContext Show(string prefab, string text, params SystemTextID[] buttons)
    {
        MessageBoxContext context = new MessageBoxContext();
        // With no buttons given, a single confirm button is shown, so the callback gets 0.
        Setup(context, prefab, text, buttons.Length > 0 ? buttons : new SystemTextID[] { SystemTextID.BTN_CONFIRM });
        return context;
    }

    public static Window ShowConfirmWindow(string text, Action<int> onClose)
    {
        return ShowConfirmWindow(DEFAULT_PREFAB, text, onClose);
    }

    public static Window ShowConfirmWindow(string prefab, string text)
    {
        return ShowConfirmWindow(prefab, text, null);
    }

    public static Window ShowConfirmWindow(string prefab, string text, Action<int> onClose)
    {
        Window window = new Window();
        // Confirm is button 0 and cancel is button 1, so onClose gets 0 or 1, or -1 after a
        // background click.
        Setup(window, prefab, text, new SystemTextID[] { SystemTextID.BTN_CONFIRM, SystemTextID.BTN_CANCEL });
        // Set after Setup has already called Open, and still used, because Open builds the window
        // later.
        window.callback = onClose;
        return window;
    }

    private static void Setup(MessageBoxContext context, string prefab, string text, SystemTextID[] buttons)
    {
        context.prefab = prefab;
        context.text = text;
        context.buttons = buttons;
        context.args = new object[0];
        Open(context);
    }

    // The window is made at the end of the frame, so the caller can still fill in the context.
    public static void Open(MessageBoxContext context)
    {
        Coroutine.DelayInvoke(delegate
        {
            ResourceManager.Instance.CreatePrefabInstance(context.prefab, delegate(GameObject go)
            {
                go.GetComponent<MessageBox>().Bind(context);
            });
        });
    }

    private void Bind(MessageBoxContext context)
    {
        this.context = context;
        if (!string.IsNullOrEmpty(context.title) && titleLabel != null)
        {
            titleLabel.text = context.title;
        }
        if (contentLabel != null)
        {
            contentLabel.text = context.text;
            contentLabel.pivot = context.pivot;
            if (context.width > 0)
            {
                contentLabel.width = context.width;
            }
            if (context.height > 0)
            {
                contentLabel.height = context.height;
            }
        }
        for (int i = 0; i < context.buttons.Length; i++)
        {
            // Copied on each pass because all closures share the for-loop variable. Without the
            // copy, every button would report buttons.Length.
            int index = i;
            UIButton button = NGUITools.AddChild<UIButton>(gameObject);
            button.name = "Button" + i;
            UILabel label = button.gameObject.AddComponent<UILabel>();
            label.text = ConstData.GetSystemText(context.buttons[i]);
            // Only Red changes a label. A null colors array, or one shorter than buttons, leaves
            // the remaining labels as they are.
            if (context.colors != null && i < context.colors.Length && context.colors[i] == ButtonColor.Red)
            {
                label.color = Color.red;
            }
            EventDelegate.Add(button.onClick, delegate { OnClickButton(index); });
            buttonList.Add(button);
        }
        OnReady();
    }

    protected virtual void OnReady()
    {
    }

    protected virtual void OnCloseByClick()
    {
    }

    protected virtual void OnClickButton(int index)
    {
        Close(index);
    }

    protected void SetButtonEnabled(int index, bool enabled)
    {
        // Indexes past the added buttons are ignored, e.g. before Bind has run.
        if (index < buttonList.Count)
        {
            buttonList[index].isEnabled = enabled;
        }
    }

    /// <summary>
    /// A background click bypasses OnClickButton, so SubmitWindow's submit and wait do not apply to
    /// it.
    /// </summary>
    void OnClick()
    {
        if (context != null && context.enableCloseByClick)
        {
            OnCloseByClick();
            Close(-1);
        }
    }

    protected void Close(int index)
    {
        // Keeps repeated clicks from reporting twice. Destroy takes effect only after the current
        // frame, so callback still runs while the window exists.
        if (closing)
        {
            return;
        }
        closing = true;
        Destroy(gameObject);
        if (context.callback != null)
        {
            context.callback(index);
        }
    }
}

public abstract class SubmitWindow : MessageBox
{
    protected abstract bool OnSubmit();

    protected virtual bool IsSucc
    {
        get { return true; }
    }

    /// <summary>
    /// Only button 0 runs OnSubmit, and false keeps the window open. Any other button closes
    /// without it, though it still waits on IsSucc.
    /// </summary>
    protected override void OnClickButton(int index)
    {
        if (index == 0 && !OnSubmit())
        {
            return;
        }
        StartCoroutine(CloseWhenDone(index));
    }

    private IEnumerator CloseWhenDone(int index)
    {
        // Polls IsSucc once per frame, so a window whose IsSucc never turns true stays open.
        while (!IsSucc)
        {
            yield return null;
        }
        Close(index);
    }
}
