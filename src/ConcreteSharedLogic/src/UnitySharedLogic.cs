using System;
using SharedLogic;
using SharedLogic.Core;
using UnityEngine;

namespace ConcreteSharedLogic.src
{
    /// <summary>
    /// The scene's hold on the shared logic, kept across scene loads: loads the saved game from
    /// PlayerPrefs on Awake, or starts a new one, and saves it when the application pauses or
    /// quits.
    /// </summary>
    public class UnitySharedLogic : SingletonMonoBehaviour<UnitySharedLogic>
    {
        private const string SaveKey = "SharedLogicState";

        public SharedLogicCore SharedLogic { get; private set; }

        public bool IsInitialized => SharedLogic != null;

        public event Action OnSlInitialized;

        protected override void OnAwake()
        {
            DontDestroyOnLoad(gameObject);
            var saved = PlayerPrefs.HasKey(SaveKey) ? Convert.FromBase64String(PlayerPrefs.GetString(SaveKey)) : null;
            if (saved != null && ConcreteSLCreater.CheckIsCorrect(saved))
            {
                SharedLogic = ConcreteSLCreater.CreateNewSharedLogic(saved);
                Debug.Log("saved game loaded");
            }
            else
            {
                SharedLogic = ConcreteSLCreater.CreateNewSharedLogic();
                Debug.Log("new game started");
            }
            OnSlInitialized?.Invoke();
        }

        private void OnApplicationPause(bool pause)
        {
            if (pause)
            {
                Save();
            }
        }

        private void OnApplicationQuit()
        {
            Save();
        }

        private void Save()
        {
            SharedLogic.UpdateSerializedState();
            PlayerPrefs.SetString(SaveKey, Convert.ToBase64String(Serializer.Serialize(SharedLogic.SerializedState)));
            PlayerPrefs.Save();
            Debug.Log("game saved");
        }
    }
}
