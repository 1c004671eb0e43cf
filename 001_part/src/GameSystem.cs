/*
 * Owns the single GameService behind a static accessor. Restart disposes any existing service and
 * builds a new one on SystemServiceProvider. It routes the new service's errors to OnError, then
 * sets up the quest and shop managers. EnableService needs Restart to have run first.
 */
using System.Collections;
using Veltetor.CSAGA;
using Veltetor.CSAGA.Services;

public static class GameSystem
{
    private static GameService service;

    public static GameService Service
    {
        get { return service; }
    }

    public static bool IsAvailable
    {
        get { return service != null && service.IsEnabled; }
    }

    /// <summary>
    /// An iterator: its body runs only when the caller enumerates it, e.g. through StartCoroutine.
    /// </summary>
    public static IEnumerator Restart()
    {
        if (service != null)
        {
            service.Dispose();
            service = null;
        }
        service = new GameService(new SystemServiceProvider());
        service.OnError += OnError;
        Singleton<QuestManager>.Instance.Setup();
        Singleton<ShopManager>.Instance.Setup();
        yield break;
    }

    // A refused request shows the error's text.
    private static void OnError(ErrorCode code, string message, ErrorLevel level)
    {
        MessageBox.Show(ConstData.Tables.GetErrorText(code));
    }

    public static void EnableService()
    {
        service.Enable();
    }
}
