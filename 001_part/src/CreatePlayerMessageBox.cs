using UnityEngine;

// The new player's name window: an empty name is refused; once the player is created the
// preload scene starts again and logs in.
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
