/*
 * View records when a screen has both started and finished initializing. Subclasses may finish
 * later than Start by overriding Initialize and calling InitializeComplete themselves. When the
 * view is shown or comes back to the front, its appendix text goes to the headline, or the
 * appendix is hidden. Each Stage listens for Back and Next from Start until it is destroyed, but
 * only the stage at the front of StageManager acts on them. Each Stage also writes its title and
 * next button to the headline.
 */
using UnityEngine;
using Veltetor.CSAGA;

public enum TitleFormat
{
    Static,
    Dynamic,
}

public class View : UIBase
{
    public bool useCache;
    protected SystemTextID appendixTextID;
    private bool isInitialized;

    public bool IsInitialized
    {
        get { return isInitialized; }
    }

    public bool IsReady
    {
        get { return IsStarted && isInitialized; }
    }

    protected override void OnStart()
    {
        Initialize();
    }

    protected virtual void Initialize()
    {
        // Overrides that finish later skip the base call and call InitializeComplete when done;
        // until then IsReady stays false.
        InitializeComplete();
    }

    protected void InitializeComplete()
    {
        isInitialized = true;
        OnInitializeComplete();
    }

    protected virtual void OnInitializeComplete()
    {
    }

    public virtual void OnShowEnd()
    {
        OnGetBack();
    }

    public virtual void OnHideEnd()
    {
    }

    // The view is in front again: its hint goes to the headline.
    public void OnGetBack()
    {
        if (appendixTextID != SystemTextID.None)
        {
            Headline.ShowAppendix(ConstData.GetSystemText(appendixTextID));
        }
        else
        {
            Headline.HideAppendix();
        }
    }
}

public abstract class Stage : View
{
    protected string titleText = string.Empty;
    public string nextButtonText = string.Empty;
    protected SystemTextID titleTextID;
    protected TitleFormat titleFormat;
    protected bool disableNextButton;

    public bool IsManaged { get; set; }

    protected override void OnStart()
    {
        Message.AddListener(MessageID.Back, OnBackMessage);
        Message.AddListener(MessageID.Next, OnNextMessage);
        base.OnStart();
        UpdateHeadline();
    }

    protected override void OnDestroy()
    {
        Message.RemoveListener(MessageID.Back, OnBackMessage);
        Message.RemoveListener(MessageID.Next, OnNextMessage);
        base.OnDestroy();
        // Looked up with FindObjectOfType and checked for null, so a Stage destroyed while no
        // StageManager exists skips the notice.
        StageManager manager = FindObjectOfType<StageManager>();
        if (manager != null)
        {
            manager.OnStageDestroy(this);
        }
    }

    protected virtual void OnBack()
    {
        StageManager.Instance.Back();
    }

    protected virtual void OnNext()
    {
    }

    public virtual bool SwitchPrepare()
    {
        return true;
    }

    public void GetBack()
    {
        OnShowEnd();
    }

    public void UpdateHeadline()
    {
        // A Static title with a text ID uses the system text. A Dynamic title, or a Static one
        // with ID None, uses titleText.
        string title = titleFormat == TitleFormat.Static && titleTextID != SystemTextID.None ? ConstData.GetSystemText(titleTextID) : titleText;
        // The next button shows only when it is not disabled and has text, so an empty
        // nextButtonText hides it.
        Headline.Show(title, nextButtonText, !disableNextButton && !string.IsNullOrEmpty(nextButtonText));
    }

    private bool IsFront
    {
        get
        {
            StageObject front = StageManager.Instance.Current.Current;
            // With no front object, no stage acts on Back or Next.
            return front != null && front.stage == this;
        }
    }

    private void OnBackMessage()
    {
        // Every live Stage receives each Back message; this check makes only the front one act.
        if (IsFront)
        {
            OnBack();
        }
    }

    private void OnNextMessage()
    {
        if (IsFront)
        {
            OnNext();
        }
    }
}
