using UnityEngine;
using System.Collections.Generic;
using Veltetor.CSAGA;
using Veltetor.CSAGA.ConstData;

/// <summary>
/// Node of the settings menu tree that SetupPage builds. A node comes from a Setup row (Origin) or
/// a memory entry (Interactive), or it is the root with neither. Layer is depth and Group the
/// sibling grouping key. Action is what a click does, and Owner and List link parent and children.
/// </summary>
public class SetupData
{
    public enum ACTION
    {
        MENU,
        FUNCTION,
        MESSAGE,
        SPACE,
    }

    public Setup Origin;
    public Interactive Interactive;

    public int Layer;
    public int Group;
    public ACTION Action;

    public SetupData Owner;
    public List<SetupData> List;

    public SetupFunction Function
    {
        get
        {
            // Setup rows give their own function code, memory nodes unlock a memory, and the root
            // gives NONE.
            if (Origin != null) return (SetupFunction)Origin.n_FUNCTION;
            if (Interactive != null) return SetupFunction.UNLOCK_MEMORY;
            return SetupFunction.NONE;
        }
    }

    public string Text
    {
        get
        {
            // Each depth reads its own column of the row: layer 1 main, 2 sub, 3 event and 4
            // function text. Memory nodes show the chapter name at layer 2 and the event name at
            // layer 3. Other cases return "#illegal".
            if (Origin != null)
            {
                var t = ConstData.Tables.SetupText[Origin.n_ID];
                switch (Layer)
                {
                    case 1:
                        return t.s_MAIN_TEXT;
                    case 2:
                        return t.s_SUB_TEXT;
                    case 3:
                        return t.s_EVENT_TEXT;
                    case 4:
                        return t.s_FUNCTION_TEXT;
                }
            }
            else if (Interactive != null)
            {
                switch (Layer)
                {
                    case 2:
                        return ConstData.GetChaperName(Interactive.n_RECALL, ConstData.Tables.QuestDesign[Interactive.n_QUEST].n_QUEST_TYPE);
                    case 3:
                        return ConstData.GetEventName(Interactive.n_CALL_EVENT);
                }
            }
            return "#illegal";
        }
    }
}
