using UnityEngine;

// The team panel inside a page. The page offers it Back and Next first; true means the panel took them.
public class VirtualCardTeamView : MonoBehaviour
{
    public bool Next()
    {
        return false;
    }

    public bool Back()
    {
        return false;
    }
}
