using UnityEngine;
using System.Collections.Generic;
using Veltetor.CSAGA;

/// <summary>
/// クエストアイテム表示で使うデータのデータ表現クラス
/// </summary>
public class QuestItemData
{
    /// <summary>
    /// クエストアイテム
    /// </summary>
    public int ID;
    /// <summary>
    /// クエスト名
    /// </summary>
    public string Name;
    /// <summary>
    /// クエストのレベル
    /// </summary>
    public int Level;
    /// <summary>
    ///クエストの段数
    /// </summary>
    public int Rounds;
    /// <summary>
    /// クリア済みフラグ
    /// </summary>
    public bool IsCleared;
    /// <summary>
    /// クエストタイプ
    /// </summary>
    public QuestType Type;
    /// <summary>
    /// 現在のプレイ回数
    /// </summary>
    public int PlayCount;
    /// <summary>
    /// クリアに必要回数
    /// </summary>
    public int TotalCount;
    /// <summary>
    /// 期限時間
    /// </summary>
    public System.DateTime EndTime;
    /// <summary>
    /// メインクエスト
    /// </summary>
    public bool IsMainQuest;
    /// <summary>
    /// イベント ID
    /// </summary>
    public int EventID;
    /// <summary>
    /// エンドレスクエスト
    /// </summary>
    public bool IsInfinity;
    /// <summary>
    /// 決戦クエスト
    /// </summary>
    public bool IsCrusade;

    /// <summary>
    /// 決戦クエストの場合の決戦クエストデータ
    /// </summary>
    public Veltetor.CSAGA.Data.SharedQuest SharedQuest;
    /// <summary>
    /// このクエスト専用チャレンジリスト
    /// </summary>
    public List<Veltetor.CSAGA.ConstData.Challenge> ChallengeList;

    public static QuestItemData Create(Veltetor.CSAGA.ConstData.QuestDesign data)
    {
        QuestItemData item = new QuestItemData();
        item.ID = data.n_ID;
        item.Type = data.n_QUEST_TYPE;
        item.Level = data.n_LEVEL;
        item.Rounds = data.n_STEP;
        Veltetor.CSAGA.ConstData.QuestName questName = ConstData.Tables.QuestName[data.n_ID];
        item.Name = questName.s_SUB_NAME;
        item.TotalCount = data.n_COUNT / 10;
        item.IsInfinity = Singleton<Context>.Instance.MainQuest.IsInfinity;
        item.IsCleared = GameSystem.Service.QuestInfo[data.n_ID].IsCleared;
        item.ChallengeList = new List<Veltetor.CSAGA.ConstData.Challenge>(
            ConstData.Tables.Challenge.Select(o => o.n_STAGEID == data.n_ID));
        return item;
    }
}
