/*
 * Runs the boot sequence of the preload scene: it reloads constant data, restarts the game system,
 * enables the service, then either hands control to the title screen or logs in directly. After
 * login, an existing player gets the user patch, and the next stage is chosen from the tutorial
 * and first-gacha state. A new player must accept the user treaty before the create-player box
 * opens. The static isCreatingPlayer flag outlives this component, so when this scene starts again
 * after it was set, the title and music are skipped and login happens at once.
 */
using System.Collections;
using Veltetor.CSAGA;
using UnityEngine;

public class Preload : MonoBehaviour
{
    public Title title;
    /// <summary>
    /// Static, so the flag is shared by every instance of this component; it is reset to false at
    /// the end of each Restart pass.
    /// </summary>
    private static bool isCreatingPlayer = false;
    void Start()
    {
        AsyncWork.Reset();

        if (!isCreatingPlayer)
        {
            title.Show();
        }

        StartCoroutine(Restart());
    }
    void OnDestroy()
    {
        if (GameSystem.Service != null)
        {
            GameSystem.Service.OnLogin -= OnLogin;
        }
    }

    IEnumerator Restart()
    {
        yield return StartCoroutine(ConstData.Reload(this));

        yield return StartCoroutine(GameSystem.Restart());

        if (!isCreatingPlayer)
        {
            Message.Send(MessageID.PlayMusic, "bgm_normal");
        }

        yield return StartCoroutine(ConstData.Reload(this));
        yield return new WaitForSeconds(0.7f);

        GameSystem.EnableService();
        // Subscribed only after EnableService; OnDestroy unsubscribes, checking Service for null
        // first.
        GameSystem.Service.OnLogin += OnLogin;

        if (isCreatingPlayer)
        {
            title.Hide();
            // Logs in with the platform name, a client version string, the patch signature and a
            // serial made from the favorite card value.
            GameSystem.Service.Login(Application.platform.ToString(), "2.1.2", Singleton<PatchManager>.Instance.Signature, Veltetor.Serial.Create(Context.Instance.FavoriteCard.Value));
        }
        else
        {
            title.OnGameSystemReady();
        }
        isCreatingPlayer = false;
    }

    void OnLogin(double timeDiff)
    {
        if (GameSystem.Service.PlayerInfo.IsAvailable)
        {
            // A favorite card value of 0 counts as unset, and the first card in the list is taken
            // if the list has any.
            if (Context.Instance.FavoriteCard.Value == 0 && GameSystem.Service.CardInfo.List.Count > 0)
            {
                Context.Instance.FavoriteCard.Value = GameSystem.Service.CardInfo.List[0].Serial.Value;
            }

            // The listener is added before the download starts, so the end message is not missed;
            // OnDownloadEnd removes it.
            Message.AddListener(MessageID.DownloadEnd, OnDownloadEnd);
            Singleton<PatchManager>.Instance.DownloadUserPatch();
        }
        else
        {
            isCreatingPlayer = true;
            MessageBox.ShowConfirmWindow("PreloadScene/UserTreaty", string.Empty, OnUserTreatyClose);
        }
    }

    void OnUserTreatyClose(int index)
    {
        // Any button other than index 0 reopens the treaty, so the flow only moves on once index 0
        // is chosen.
        if (index != 0)
        {
            MessageBox.ShowConfirmWindow("PreloadScene/UserTreaty", string.Empty, OnUserTreatyClose);
        }
        else
        {
            MessageBox.Show("PreloadScene/CreatePlayerMessageBox", string.Empty).title = ConstData.GetSystemText(SystemTextID.GUI_MENU_NEWPLAYER);
        }
    }

    void OnDownloadEnd()
    {
        Message.RemoveListener(MessageID.DownloadEnd, OnDownloadEnd);
        Context.Instance.IsTutorialComplete = GameSystem.Service.QuestInfo[ConstData.Tables.TutorialQuestID].IsCleared;

        if (Context.Instance.PublicID.Value != GameSystem.Service.Profile.PublicID)
        {
            Context.Instance.PublicID.Value = GameSystem.Service.Profile.PublicID;
        }

        // If the tutorial and first gacha are both done, the player goes to Home. If the tutorial
        // is done but the first gacha is not, the tutorial flag is cleared and the player goes to
        // FirstGacha. Otherwise the title is scheduled for destruction and the tutorial quest
        // begins.
        if (Context.Instance.IsTutorialComplete)
        {
            if (GameSystem.Service.PlayerInfo.IsFirstGachaDone)
            {
                Message.Send(MessageID.SwitchStage, StageID.Home);
            }
            else
            {
                Context.Instance.IsTutorialComplete = false;
                Message.Send(MessageID.SwitchStage, StageID.FirstGacha);
            }
        }
        else
        {
            var title = FindObjectOfType<Title>();
            if (title != null)
            {
                title.DelayDestroy();
            }
            
            QuestManager.Instance.BeginTutorialQuest();
        }
    }
}
