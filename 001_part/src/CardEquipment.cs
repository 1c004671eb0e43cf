/// <summary>
/// Declares a Stage subtype that adds no members of its own.
/// </summary>
public class CardEquipment : Stage
{
}
