using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ConcreteSharedLogic;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Modules;
using SharedLogic;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using Example;
using SharedLogic.Core;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;
using Scene = Example.Scene;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The tests that run the engine's frames share its clock and scene, so they run one at a time.
    /// </summary>
    [CollectionDefinition(Name)]
    public class GameScene
    {
        public const string Name = "Game scene";

        static GameScene()
        {
            Scene.RebuildOnSceneLoad();
        }

        public static SharedLogicCore SharedLogic => UnitySharedLogic.Instance.SharedLogic;

        /// <summary>
        /// Starts the game as the example does, on the global map, with a new game or the save.
        /// </summary>
        public static void StartGame(bool keepSave)
        {
            foreach (var root in Object.FindObjectsOfType<Transform>().Where(t => t.parent == null))
            {
                Object.Destroy(root.gameObject);
            }
            PlayerLoop.Step(Program.FrameTime);
            if (!keepSave)
            {
                File.Delete("PlayerPrefs.json");
            }
            SceneManager.LoadScene(Scene.MapScene);
            PlayerLoop.Step(Program.FrameTime);
            PlayerLoop.Step(Program.FrameTime);
        }

        /// <summary>
        /// Starts the game on a save made by a new game that the setup, if any, has changed, with
        /// the tutorial done or not.
        /// </summary>
        public static void StartGameWith(Action<SharedLogicCore> setup = null, bool tutorialDone = true)
        {
            PlayerPrefs.DeleteAll();
            var sl = ConcreteSLCreater.CreateNewSharedLogic();
            setup?.Invoke(sl);
            sl.UpdateSerializedState();
            if (tutorialDone)
            {
                sl.SerializedState[ConcreteSLCreater.ConcretHashMaps.TypeToHashMap[typeof(TutorialModule)]] = Serializer.Serialize(
                    new TutorialState {CurrentStep = TutorialStep.Completed, ExtentedStepData = new Dictionary<TutorialStep, int>()});
            }
            PlayerPrefs.SetString("SharedLogicState", Convert.ToBase64String(Serializer.Serialize(sl.SerializedState)));
            PlayerPrefs.Save();
            StartGame(true);
        }

        /// <summary>
        /// Starts the game on a save with the tutorial done whose pockets hold the items, each
        /// given as "id count".
        /// </summary>
        public static void StartGameWithItems(params string[] items)
        {
            StartGameWith(sl =>
            {
                foreach (var item in items)
                {
                    sl.Get<PlayerInventoryModule>().Add(item.Split(' ')[0], int.Parse(item.Split(' ')[1]));
                }
            });
        }

        /// <summary>
        /// Enters the island the raft is at, as the island button does, and lets its scene start.
        /// </summary>
        public static void EnterIsland()
        {
            Program.Run("tap HUD/GlobalMapUI/IslandButton/_button");
            Program.Wait(2.5f);
        }

        public static T Get<T>(string path) where T : Component
        {
            return Program.Find(path).GetComponent<T>();
        }
    }
}
