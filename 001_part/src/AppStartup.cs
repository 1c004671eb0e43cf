/*
 * Immediately loads the next scene in build order when started.
 */
using Veltetor.CSAGA;
using UnityEngine;

public class AppStartup : MonoBehaviour
{
    void Start()
    {
        Application.LoadLevel(Application.loadedLevel + 1);
    }
}
