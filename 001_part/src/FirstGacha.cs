using Veltetor.CSAGA;

// A new player's first gacha: a click draws the regular gacha of the schedule.
public class FirstGacha : Stage
{
    protected override void Initialize()
    {
        Menu.Hide();
        base.Initialize();
    }

    void OnClick()
    {
        ShopManager.Instance.DrawGacha(ConstData.Tables.RegularGachaIDs[0]);
    }
}
