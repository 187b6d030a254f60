/*
 * Persists per-island progress and the player's death record, and decides when that data is
 * discarded. Each island keeps its map hash, its object records (alive flag, storage id, object
 * hash) and renewable timestamps. RegisterDeath stores a pending death; RessurectByBlackLabel
 * spends a mark and drops the record, while RessurectForFree moves the inventory and equipment
 * into a new corpse storage. Island data is cleared on entry when the island is not the current
 * scene or when an object's hash changed. Before saving it is cleared for every other island,
 * except HomeLocation, random islands and an island holding a corpse younger than IslandResetTime.
 * AfterSetState repairs loaded state, finishes a pending death and expires an old corpse.
 */
using MessagePack;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src.Modules;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Core;
using SharedLogic.SharedLogic.src.Core;
using UnityEngine;

namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    /// <summary>
    /// MessagePack-serializable copy of a Unity Vector3, used for death coordinates.
    /// </summary>
    [MessagePackObject]
    public class SharedVector3
    {
        [Key(0)] public float X;

        [Key(1)] public float Y;

        [Key(2)] public float Z;

        public static SharedVector3 FromFloats(float x, float y, float z)
        {
            return new SharedVector3() {X = x, Y = y, Z = z};
        }

        public static SharedVector3 FromVector(UnityEngine.Vector3 vec)
        {
            return new SharedVector3() {X = vec.x, Y = vec.y, Z = vec.z};
        }

        public UnityEngine.Vector3 ToVector3()
        {
            return new UnityEngine.Vector3(X, Y, Z);
        }
    }

    [MessagePackObject]
    public class IslandObject
    {
        [Key(0)] public int Id;

        [Key(1)] public bool IsAlive;

        [Key(2)] public int InventoryId;

        [Key(3)] public SharedVector3 DieCoords;

        [Key(4)] public bool AlreadyInteracted;

        [Key(5)] public int Hash;

        public static IslandObject CreateById(int id, int hash)
        {
            // An InventoryId of -1 means the object has no storage. The removal methods release
            // only ids greater than 1.
            return new IslandObject()
            {
                Id = id, IsAlive = true, InventoryId = -1, DieCoords = null, Hash = hash
            };
        }
    }

    [MessagePackObject]
    public class IslandState
    {
        [Key(0)] public int Hash;

        [Key(1)] public Dictionary<int, IslandObject> Objects;

        [Key(2)] public Dictionary<int, long> RenewableObjectsTimestamps;

        public static IslandState CreateByHash(int hash)
        {
            return new IslandState()
            {
                Hash = hash, Objects = new Dictionary<int, IslandObject>(),
                RenewableObjectsTimestamps = new Dictionary<int, long>()
            };
        }
    }

    [MessagePackObject]
    public class IslandObjectState
    {
        
        [Key(0)] public Dictionary<string, IslandState> Info;

        [Key(1)] public Dictionary<string, long> TimeStamps;

        [Key(2)] public string CurrentIsland;

        [Key(3)] public PlayerDieInfo DieInfo;

        [Key(4)] public bool FirstIslandExited;
    }

    [MessagePackObject]
    public class PlayerDieInfo
    {
        [Key(0)] public string IslandName;

        [Key(1)] public SharedVector3 DieCoords;

        [Key(2)] public int InventoryId;

        [Key(3)] public long TimeStamp;

        [Key(4)] public bool NotFinished;
    }

    public class IslandObjectsModule : ModuleBase<IslandObjectState>
    {
        /// <summary>
        /// Ten minutes in milliseconds (600,000), compared against differences of SharedTime
        /// millisecond timestamps.
        /// </summary>
        public const long IslandResetTime = 10 * 60 * 1000;

        public System.Action OnDeathRegistration = () => { };

        public IslandObjectsModule(SharedLogicCore sharedLogic) : base(sharedLogic)
        {
        }

        internal void RegisterDeath(SharedVector3 coords)
        {
            // The field starts as an empty lambda, but it is public and can be set to null, hence
            // the check.
            if (OnDeathRegistration != default)
                OnDeathRegistration();

            // Uses the current island as the key for the exit time, so the island counts as left
            // at the moment of death.
            State.TimeStamps[State.CurrentIsland] = SharedTime.GetTimestamp(true);

            // Any earlier corpse storage is released before the record is replaced. An InventoryId
            // of 0 means no corpse storage was created yet.
            if (State.DieInfo != null && State.DieInfo.InventoryId != 0)
            {
                SharedLogic.Get<StoragesModule>().UnRegisterStorage(State.DieInfo.InventoryId);
            }

            State.DieInfo = null;

            State.DieInfo = new PlayerDieInfo()
            {
                InventoryId = 0,
                DieCoords = coords,
                IslandName = State.CurrentIsland,
                TimeStamp = SharedTime.GetTimestamp(true),
                NotFinished = true
            };
        }

        internal bool RessurectByBlackLabel()
        {
            Debug.Log("Res by black mark " + State.DieInfo);

            // The spend is the last condition checked, so a mark is spent only when an unfinished
            // death exists. When the spend fails, the record is kept.
            if (State.DieInfo == null || !State.DieInfo.NotFinished ||
                !SharedLogic.Get<BlackMarkModule>().SpendMarks(1))
                return false;

            State.DieInfo = null;
            return true;
        }

        internal void RessurectForFree()
        {
            if (State.DieInfo == null || !State.DieInfo.NotFinished) return;

            State.CurrentIsland = null;

            // The corpse storage starts with 50 slots and is shrunk to the number of moved stacks
            // afterwards.
            int storageId = SharedLogic.Get<StoragesModule>().RegisterStorage(50);

            int added = 0;

            // Copy
            var playerInventory = SharedLogic.Get<PlayerInventoryModule>().GetAllElements();

            // Filled inventory slots are packed into consecutive corpse slots. For example, filled
            // slots 0 and 3 go to corpse slots 0 and 1, and a filled equipment slot then goes to
            // slot 2, leaving added at 3.
            for (int i = 0; i < playerInventory.Count; i++)
            {
                var item = playerInventory[i];

                if (item.IsEmpty())
                    continue;

                // from player inventory to storageId inventory
                SharedLogic.Get<StoragesModule>().Swap(storageId, PlayerInventoryModule.PlayerInventoryId, added++, i);
            }

            // Equipments
            var equipment = SharedLogic.Get<EquipmentModule>().GetInfo();

            foreach (var key in SharedLogic.Get<EquipmentModule>().EquipKeys)
            {
                if (equipment.GetEquip(key).IsEmpty())
                    continue;

                // The equipment container's slots are indexed by the equip key.
                SharedLogic.Get<StoragesModule>().Swap(EquipmentModule.EquipModuleStorageIndex, storageId, (byte) key, added++);
            }

            // If something dropped leave it
            if (added == 0)
            {
                // With nothing to drop, no corpse is kept and the death record is cleared.
                SharedLogic.Get<StoragesModule>().UnRegisterStorage(storageId);
                State.DieInfo = null;
            }
            else
            {
                SharedLogic.Get<StoragesModule>().Resize(storageId, added);

                // NotFinished becomes false so neither resurrection path runs again for this
                // death, while the record stays for corpse expiry.
                State.DieInfo.InventoryId = storageId;
                State.DieInfo.NotFinished = false;
            }


            // The inventory, stats and raft travel are refreshed after the items and equipment
            // have been taken away.
            SharedLogic.Get<PlayerInventoryModule>().OnBugChange();

            SharedLogic.Get<EquipmentModule>().RecalcStats();
            
            SharedLogic.Get<RaftTravelModule>().Reset();
        }

        public int GetSecondsForCorpAlive()
        {
            if (State.DieInfo == null)
                return 0;

            // For example, a death 4 minutes ago leaves 600,000 - 240,000 = 360,000 ms, returned
            // as 360 seconds. An older death is clamped to 0.
            var timeLeft = IslandResetTime - (SharedTime.GetTimestamp(true) - State.DieInfo.TimeStamp);

            if (timeLeft < 0)
                timeLeft = 0;

            return (int) (timeLeft / 1000);
        }

        [SharedLogicCommand]
        internal void EnterIsland(string islandName)
        {
            // RemoveIslandInfo can still keep the data because of its own exceptions for
            // HomeLocation, random islands and a recent corpse.
            if (SharedLogic.Get<RaftTravelModule>().CurrentSceneName() != islandName)
            {
                RemoveIslandInfo(islandName);
            }


            // Data for a changed map is discarded whatever the exceptions above allowed, so stale
            // object records are not applied to the new layout.
            if (HasAnyIslandObjectHashChanged(islandName))
            {
                Debug.Log($"RemoveIslandObjectsInfo {islandName}");
                RemoveIslandObjectsInfo(islandName);
            }

            State.CurrentIsland = islandName;

            SharedLogic.Get<StatisticModule>().StoreStatitic(ActionType.Travel, islandName, 1);
        }

        internal bool HasAnyIslandObjectHashChanged(string islandName)
        {
            if (State.Info.ContainsKey(islandName) && State.Info[islandName] != null)
            {
                var islandState = State.Info[islandName];

                var realMapState = ConcreteSharedLogic.src.Items.InslandsMapping.GetMap(islandName);

                // Object hashes are compared only when the island hash differs. Objects no longer
                // on the map are ignored, and the first mismatch returns true.
                if (realMapState.Hash != islandState.Hash)
                {
                    Debug.Log($"old {islandName} hash {islandState.Hash} new hash {realMapState.Hash}");

                    foreach (var objectInfo in islandState.Objects.Values)
                    {
                        if (realMapState.Objects.ContainsKey(objectInfo.Id))
                        {
                            if (objectInfo.Hash != realMapState.Objects[objectInfo.Id].ComputeHash())
                            {
                                Debug.Log(
                                    $"for obj {objectInfo.Id} old hash {objectInfo.Hash} new hash {realMapState.Objects[objectInfo.Id].ComputeHash()}");

                                return true;
                            }
                        }
                    }
                }
            }

            return false;
        }

        internal void RemoveIslandObjectsInfo(string islandName, bool force = false)
        {
            if (State.Info.ContainsKey(islandName) && State.Info[islandName] != null)
            {
                foreach (var pair in State.Info[islandName].Objects)
                {
                    var objInfo = pair.Value;

                    // Releases only real object storages, meaning ids greater than 1, and skips
                    // the -1 default.
                    if (objInfo != null && objInfo.InventoryId > 1)
                    {
                        SharedLogic.Get<StoragesModule>().UnRegisterStorage(objInfo.InventoryId);
                    }
                }

                // The key is kept with a null value, which RegisterIslandState treats as needing a
                // fresh state.
                State.Info[islandName] = null;
            }
        }

        internal void RemoveIslandInfo(string islandName, bool force = false)
        {
            var isSceneRandom = SharedLogic.Get<RandomIslandsGeneratorModule>().IsSceneRandomIsland(islandName);

            if (islandName == "HomeLocation") 
                return;
            
            // Without force, the method returns early for random islands and for a non-random
            // island holding a corpse younger than IslandResetTime.
            if (
                (isSceneRandom && !force) 
                || 
                (!force 
                 && !isSceneRandom 
                 && State.DieInfo != null 
                 && State.DieInfo.IslandName == islandName 
                 && (SharedTime.GetTimestamp(true) - State.DieInfo.TimeStamp) < IslandResetTime)
                )
            {
                return;
            }
            
            Debug.Log("Removing island info " + islandName);
            // Remove inventories

            if (State.Info.ContainsKey(islandName) && State.Info[islandName] != null)
            {
                foreach (var pair in State.Info[islandName].Objects)
                {
                    var objInfo = pair.Value;

                    if (objInfo != null && objInfo.InventoryId > 1)
                    {
                        SharedLogic.Get<StoragesModule>().UnRegisterStorage(objInfo.InventoryId);
                    }
                }
            }

            // When the corpse lies on this island, its storage is released along with the record.
            if (State.DieInfo != null && State.DieInfo.IslandName == islandName)
            {
                SharedLogic.Get<StoragesModule>().UnRegisterStorage(State.DieInfo.InventoryId);
                State.DieInfo = null;
            }

            // Assigning through the indexer also adds a null entry when the island was never
            // registered.
            State.Info[islandName] = null;
        }

        public IslandObject GetIslandObjectInfo(string islandName, int id)
        {
            var info = GetIslandInfo(islandName);

            if (info != null)
            {
                return info.Objects.ContainsKey(id) ? info.Objects[id] : null;
            }

            return null;
        }

        public IslandState GetIslandInfo(string islandName)
        {
            return State.Info.ContainsKey(islandName) ? State.Info[islandName] : null;
        }

        [SharedLogicCommand]
        internal void RegisterIslandState(string islandName, int islandMapHash)
        {
            if (!State.Info.ContainsKey(islandName))
            {
                State.Info.Add(islandName, IslandState.CreateByHash(islandMapHash));
            }
            else
            {
                // Existing valid state is kept even when islandMapHash differs, because hash
                // changes are handled on entry. A state lacking the timestamp map is rebuilt.
                if (State.Info[islandName] == null || State.Info[islandName].RenewableObjectsTimestamps == null)
                {
                    State.Info[islandName] = IslandState.CreateByHash(islandMapHash);
                }
            }
        }

        [SharedLogicCommand]
        internal void RegisterObjectInfo(string islandName, int objectIndex, IslandObject islandObject,
            int islandMapHash)
        {
            RegisterIslandState(islandName, islandMapHash);

            State.Info[islandName].Objects[objectIndex] = islandObject;
        }

        [SharedLogicCommand]
        internal void UpdateObjectInfo(string islandName, int objectIndex, IslandObject islandObject, bool isRenewable = false)
        {
            if (islandObject == null)
            {
                Debug.LogError($"Trying update null objec {islandName} {objectIndex}");
                return;
            }

            // The island must already be registered and non-null, or the indexer access fails.
            if (State.Info[islandName].Objects.ContainsKey(objectIndex))
            {
                State.Info[islandName].Objects[objectIndex] = islandObject;
            }
            else
            {
                State.Info[islandName].Objects.Add(objectIndex, islandObject);
            }

            // Renewable objects record when they were last updated, and each call overwrites the
            // old time.
            if (isRenewable)
            {
                if (State.Info[islandName].RenewableObjectsTimestamps == null)
                {
                    State.Info[islandName].RenewableObjectsTimestamps = new Dictionary<int, long>();
                }

                var dict = State.Info[islandName].RenewableObjectsTimestamps;
                if (dict.ContainsKey(objectIndex))
                {
                    dict[objectIndex] = SharedTime.GetTimestamp(true);
                }
                else
                {
                    dict.Add(objectIndex, SharedTime.GetTimestamp(true));
                }
            }
        }

        [SharedLogicCommand]
        internal void ExitIsland(string islandName)
        {
            State.FirstIslandExited = true;

            State.TimeStamps[islandName] = SharedTime.GetTimestamp(true);
            State.CurrentIsland = null;
        }

        protected override void BeforeSerialize()
        {
            var current = SharedLogic.Get<RaftTravelModule>().CurrentSceneName();

            CheckCorp();

            // The keys are copied to an array because RemoveIslandInfo assigns into State.Info,
            // which would break a live enumeration of its keys.
            foreach (var islandName in State.Info.Keys.ToArray())
            {
                if (current != islandName)
                {
                    RemoveIslandInfo(islandName);
                }
            }
        }

        internal void CheckCorp()
        {
            // A corpse expires only when it is away from HomeLocation, not on the current island,
            // its storage is not empty, and it is older than IslandResetTime.
            if (
                State.DieInfo != null 
                && State.DieInfo.IslandName != "HomeLocation"
                && State.CurrentIsland != State.DieInfo.IslandName
                && !SharedLogic.Get<StoragesModule>().IsEmpty(State.DieInfo.InventoryId)
                && (SharedTime.GetTimestamp(true) - State.DieInfo.TimeStamp) > IslandResetTime
                )
            {
                SharedLogic.Get<StoragesModule>().UnRegisterStorage(State.DieInfo.InventoryId);
                State.DieInfo = null;
            }
        }

        protected override void AfterSetState()
        {
            base.AfterSetState();

            foreach (var pair in State.Info)
            {
                // Loaded island states may lack the renewable map, so an empty one is created for
                // them.
                if (pair.Value != null && pair.Value.RenewableObjectsTimestamps == null)
                    pair.Value.RenewableObjectsTimestamps = new Dictionary<int, long>();
            }

            // No island counts as entered after a load, which also lets CheckCorp expire a corpse
            // on the last island.
            State.CurrentIsland = null;

            if (State.DieInfo != null && State.DieInfo.NotFinished)
            {
                // A death still pending at load time is resolved as a free resurrection, which
                // moves the items into a corpse storage.
                RessurectForFree();
            }

            CheckCorp();
        }

        protected override void MakeDefaultStateProtected()
        {
            State = new IslandObjectState
            {
                Info = new Dictionary<string, IslandState>(),
                TimeStamps = new Dictionary<string, long>(),
                CurrentIsland = null
            };
        }

        public PlayerDieInfo GetDieInfo()
        {
            return State.DieInfo;
        }

        internal void SetDieInfoNull()
        {
            State.DieInfo = null;
        }

        public bool IsFirstIslandExitted()
        {
            return State.FirstIslandExited;
        }
    }
}
