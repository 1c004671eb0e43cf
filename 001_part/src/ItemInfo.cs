/// <summary>
/// Asks for the "Common/ItemInfo" message box to open with the item ID as its only argument.
/// </summary>
public static class ItemInfo
{
    public static void Show(int itemId)
    {
        Message.Send(MessageID.ShowMessageBox, MessageBoxContext.Create("Common/ItemInfo", itemId));
    }
}
