/*
 * Records which list is being sorted and broadcasts a Sort message carrying that target's stored
 * sort setting. A target without a case sends nothing.
 */
using Veltetor.CSAGA;

public static class SortUtils
{
	public static void ReSort(SortTarget target)
	{
		Context.Instance.SortTarget = target;

		switch (target)
		{
		case SortTarget.Card:
			Message.Send(MessageID.Sort, Context.Instance.SortCard.Value);
			break;
		case SortTarget.Equipment:
			Message.Send(MessageID.Sort, Context.Instance.SortEquipment.Value);
			break;
		}
	}
}

public enum SortTarget
{
	Card,
	Equipment,
}
