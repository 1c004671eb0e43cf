/*
 * Asks for a player name and submits it to the service, refusing an empty name by returning false.
 * Once the player is created, the current scene reloads; the handler is detached on destroy only
 * while the game system exists.
 */
using UnityEngine;

public class CreatePlayerMessageBox : SubmitWindow
{
    public UIInput playerName;

    protected override bool OnSubmit()
    {
        if (string.IsNullOrEmpty(playerName.value))
        {
            return false;
        }
        GameSystem.Service.OnPlayerCreate += OnPlayerCreate;
        GameSystem.Service.PlayerCreate(playerName.value);
        return true;
    }

    protected override bool IsSucc
    {
        get { return false; }
    }

    protected override void OnDestroy()
    {
        if (GameSystem.IsAvailable)
        {
            GameSystem.Service.OnPlayerCreate -= OnPlayerCreate;
        }
        base.OnDestroy();
    }

    void OnPlayerCreate()
    {
        Application.LoadLevel(Application.loadedLevel);
    }
}
