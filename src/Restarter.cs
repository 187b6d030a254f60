/*
 * Reloads the current scene through the older level-loading API, with its obsolete warning
 * suppressed.
 */
using UnityEngine;
public class Restarter : MonoBehaviour
{
    public void RestartScene()
    {
        #pragma warning disable CS0618

        Application.LoadLevel(Application.loadedLevel);
    }
}
