/*
 * Fades the attached NGUI widget's alpha to 1 or 0 over 0.2 seconds, with IsFading true until the
 * tween's finish callback clears it; Start publishes the shared Instance and fades in if enabled.
 */
using UnityEngine;

public class SceneTransition : MonoBehaviour
{
    public bool fadeIn;

    public static SceneTransition Instance { get; private set; }

    public bool IsFading { get; private set; }


    // Start is called before the first frame update
    void Start()
    {
        Instance = this;

        if (fadeIn)
        {
            FadeIn();
        }
    }

    private void OnDestroy()
    {
        // Clear the shared reference only if it still points here, so a newer instance isn't
        // unset.
        if (Instance == this)
        {
            Instance = null;
        }
    }

    private void FadeIn()
    {
        IsFading = true;
        // Start fully transparent so the fade-in always runs from 0 to 1.
        GetComponent<UIWidget>().alpha = 0f;
        var tween = TweenAlpha.Begin(gameObject, 0.2f, 1f);
        EventDelegate.Add(tween.onFinished, OnTweenFinished);
    }

    public void FadeOut()
    {
        IsFading = true;
        var tween = TweenAlpha.Begin(gameObject, 0.2f, 0f);
        EventDelegate.Add(tween.onFinished, OnTweenFinished);
    }

    private void OnTweenFinished()
    {
        IsFading = false;
    }
}
