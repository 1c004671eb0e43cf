/*
 * Shows and hides its own object and starts the service login when OnGameSystemReady is called.
 * DelayDestroy destroys the object one second later.
 */
using UnityEngine;

public class Title : MonoBehaviour
{
    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void OnGameSystemReady()
    {
        GameSystem.Service.Login(Application.platform.ToString(), "2.1.2", Singleton<PatchManager>.Instance.Signature, Veltetor.Serial.Create(Context.Instance.FavoriteCard.Value));
    }

    public void DelayDestroy()
    {
        GameObject go = gameObject;
        Coroutine.DelayInvoke(delegate { Destroy(go); }, 1f);
    }
}
