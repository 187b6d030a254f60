/*
 * OnCheatDetect only writes an error message to the Unity log.
 */
using UnityEngine;

namespace SharedLogic
{
    public static class CryptoData
    {
        public static void OnCheatDetect()
        {
            Debug.LogError("cheat detected: a protected value was changed outside the game");
        }
    }
}
