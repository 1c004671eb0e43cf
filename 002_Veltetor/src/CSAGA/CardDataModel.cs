/*
 * Declares card event and card operation callbacks, plus the enum naming which operation a diff
 * came from.
 */
namespace Veltetor.CSAGA
{
	public delegate void CardEventDelegate(Serial serial, int interactiveId, int dropId);

	public enum CardOpertaionType
    {
        Enhance,
        Sell,
        BeginTalk,
        EndTalk,
        Gift,
        Event,
        Awaken,
        Lock,
        Luck
    }

	/// <summary>
	/// Carries the operation kind with the card's diff and the player's property diff.
	/// </summary>
	public delegate void CardOperateDelegate(CardOpertaionType type, SyncCard cardDiff, PropertyDiff playerDiff);
}
