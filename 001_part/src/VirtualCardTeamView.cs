/*
 * Next and Back always return false.
 */
using UnityEngine;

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
