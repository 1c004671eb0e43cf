/// <summary>
/// Numbered setup menu functions; HIDDEN stands apart at 99 from the run 0 to 11.
/// </summary>
public enum SetupFunction
{
    NONE = 0,
    OPTION = 1,
    EDIT_COMMANDER_NAME = 2,
    UNLOCK_MEMORY = 3,
    TUTORIAL = 4,
    ANNOUNCE = 5,
    ACCOUNT_PUBLISH = 6,
    ACCOUNT_RESET = 7,
    DELETE_ALL = 8,
    GALLERY = 9,
    ITEM = 10,
    EQUIPMENT = 11,
    HIDDEN = 99,
}
