/*
 * On start, requests the normal background music and calls FightManager.ClearFight.
 */
using Veltetor.CSAGA;
using UnityEngine;

public class Game : MonoBehaviour
{
    void Start()
    {
        Message.Send(MessageID.PlayMusic, "bgm_normal");
        FightManager.Instance.ClearFight();
    }
    void Update()
    {
    }
}
