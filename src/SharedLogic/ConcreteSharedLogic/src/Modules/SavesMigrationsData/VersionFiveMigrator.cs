/*
 * Applies the version-five save change. When a tutorial save exists, an unfinished tutorial wipes
 * every save, and a finished one is rewritten with only its step and extended step data.
 */
using System.Collections.Concurrent;
using static ConcreteSharedLogic.ConcreteSLCreater;
using UnityEngine;

namespace SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData
{
    public class VersionFiveMigrator
    {
        public VersionFiveMigrator() { }

        public static void Migrate(ConcurrentDictionary<int, byte[]> saves)
        {
            // Saves with no tutorial entry are left untouched.
            if (saves.ContainsKey(ConcretHashMaps.TypeToHashMap[typeof(TutorialModule)]))
            {
                var key = ConcretHashMaps.TypeToHashMap[typeof(TutorialModule)];
                var bytes = saves[key];
                TutorialState tutorial = Serializer.Deserialize<TutorialState>(bytes);
                // Only these two fields are carried into the rewritten state; any others take the
                // defaults of a new TutorialState.
                var updatedState = new TutorialState
                {
                    CurrentStep = tutorial.CurrentStep,
                    ExtentedStepData = tutorial.ExtentedStepData
                };
                if (tutorial.CurrentStep != TutorialStep.Completed)
                {
                    // Clears every module's save, not just the tutorial, so the profile restarts
                    // from defaults.
                    saves.Clear();
                    Debug.Log("$$$$$$$$$$$$$$$$$$$$ MIGRATION");
                }
                else
                {
                    saves[key] = Serializer.Serialize(updatedState);
                }
            }
        }
    }
}
