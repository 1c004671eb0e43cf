/*
 * Hides the menu on entry, and a click draws from the first regular gacha.
 */
using Veltetor.CSAGA;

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
