// The equipment of the card shown on the card page (StageID.CardEquipment).
public class CardEquipment : Stage
{
}
