using UnityEngine;

public static class UIDefine
{
    // The store the game's purchases go through.
    public static string IAPName = "Store";

    // A position no camera shows, for widgets parked off screen.
    public static Vector3 OutScreen = new Vector3(10000f, 10000f, 0f);
}
