/// <summary>
/// Card list page that goes back on selection instead of showing info.
/// </summary>
public class CardTeamMemberSelect : CardListPage
{
    protected override void OnSelectItem(IMessage msg)
    {
        OnBack();
    }
}
