/*
 * Stamps saves with a schema version. A save from a newer version is rejected, saves from an older
 * version are handed to SavesMigrator, and the stored version is then set to the current one.
 */
using SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData;
using MessagePack;
using UnityEngine;
using System.Collections.Concurrent;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    /// <summary>
    /// Thrown by Migrate when the stored save version is newer than this build's current version.
    /// </summary>
    public class DeprecatedClientExcepton : System.Exception
    {
        public DeprecatedClientExcepton() { }
    }

    [MessagePackObject(false)]
    public class SavesMigrationModuleState
    {
        [Key(0)]
        public ushort Version;
    }

    public class SavesMigrationModule : ModuleBase<SavesMigrationModuleState>
    {
        public SavesMigrationModule(global::SharedLogic.Core.SharedLogicCore sharedLogic) : base(sharedLogic) { }

        public void Migrate(ConcurrentDictionary<int, byte[]> saves)
        {
            if(State.Version > SharedLogic.CurrentVersion)
            {
                throw new DeprecatedClientExcepton();
            }

            // Null or empty saves skip migration, but the version is still stamped below, so a
            // fresh profile starts at the current version.
            if (saves != null && saves.Count > 0 && State.Version != SharedLogic.CurrentVersion)
            {
                SavesMigrator.Migrate(saves, State.Version);
            }

            State.Version = SharedLogic.CurrentVersion;
        }

        protected override void MakeDefaultStateProtected()
        {
            // Version 0 makes any existing saves count as older than current, so they get
            // migrated.
            State = new SavesMigrationModuleState()
            {
                Version = 0
            };
        }
    }
}
