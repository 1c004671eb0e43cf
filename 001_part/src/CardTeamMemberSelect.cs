// Picks the card for one place of the team (Context.TeamMemberIndex); the team page takes the card, then this page closes.
public class CardTeamMemberSelect : CardListPage
{
    protected override void OnSelectItem(IMessage msg)
    {
        OnBack();
    }
}
