/*
 * Migrates serialized save data held in a concurrent dictionary that maps a module's type hash
 * (from ConcretHashMaps.TypeToHashMap) to its MessagePack bytes. Each migrator looks up one
 * module's entry, reads it with a legacy class declared here whose Key indices match the old byte
 * layout, builds the current state type, and writes the new bytes back under the same hash. A
 * module whose entry is absent is left alone. VersionFourMigrator also edits the storages entry,
 * and VersionOneMigrator builds on a freshly created shared logic's default equipment state.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using ConcreteSharedLogic.Modules;
using ConcreteSharedLogic.src.Items;
using MessagePack;
using SharedLogic.Core;
using UnityEngine;
using static ConcreteSharedLogic.ConcreteSLCreater;

namespace SharedLogic.ConcreteSharedLogic.src.Modules.SavesMigrationsData
{
    /// <summary>
    /// Replaces the island objects state with one whose per-island Info is empty, then removes the
    /// storage entries that the old island objects pointed to through InventoryId.
    /// </summary>
    public class VersionFourMigrator
    {
        public static void Migrate(ConcurrentDictionary<int, byte[]> saves)
        {
            // Without an island objects entry there is nothing to convert, and the storages entry
            // is not touched either.
            if (!saves.ContainsKey(ConcretHashMaps.TypeToHashMap[typeof(IslandObjectsModule)]))
                return;
            int hash = ConcretHashMaps.TypeToHashMap[typeof(IslandObjectsModule)];
            byte[] buffer = saves[hash];
            // The Key indices on IslandObjectStateOld and its nested classes must match the bytes
            // already saved, or this read fails or yields wrong fields.
            IslandObjectStateOld oldState = Serializer.Deserialize<IslandObjectStateOld>(buffer);
            // Timestamps, current island, die info and the first-exit flag carry over; per-island
            // sphere data is dropped and Info starts as an empty dictionary.
            IslandObjectState newState = new IslandObjectState
            {
                TimeStamps = oldState.TimeStamps,
                CurrentIsland = oldState.CurrentIsland,
                DieInfo = oldState.DieInfo,
                FirstIslandExited = oldState.FirstIslandExited,
                Info = new Dictionary<string, IslandState>()
            };
            // The island state is written before the storage pass, so it is migrated even when the
            // method returns early below because Info is null or the storage entry is absent.
            saves[hash] = Serializer.Serialize(newState);
            
            if (oldState.Info == null)
            {
                return;
            }

            // The storage cleanup needs the storages module entry; without it the island state is
            // still converted but no storage changes.
            if (!saves.ContainsKey(ConcretHashMaps.TypeToHashMap[typeof(StoragesModule)]))
                return;
            
            int storageStateHash = ConcretHashMaps.TypeToHashMap[typeof(StoragesModule)];
            byte[] storageStateBuffer = saves[storageStateHash];
            
            StoragesModuleState storageState = Serializer.Deserialize<StoragesModuleState>(storageStateBuffer);
            
            
            // Walks island id, then sphere id, then the object array; a null sphere dictionary,
            // sphere, object array or object is skipped rather than ending the migration.
            foreach (KeyValuePair<string,Dictionary<int,SphereInfoOld>> pairDictOfIslands in oldState.Info)
            {
                string islandId = pairDictOfIslands.Key;
                Debug.Log(string.Format("migrate island objects for island {0}",islandId));

                Dictionary<int, SphereInfoOld> dictOfSpheres = pairDictOfIslands.Value;
                if (dictOfSpheres == null)
                {
                    continue;
                }

                foreach (KeyValuePair<int, SphereInfoOld> pair in dictOfSpheres)
                {
                    int sphereId = pair.Key;
                    SphereInfoOld sphereInfo = pair.Value;
                    if (sphereInfo == null)
                    {
                        continue;
                    }

                    if (sphereInfo.IslandObjects == null)
                    {
                        continue;
                    }

                    IslandObjectOld[] pairIslandObjects = sphereInfo.IslandObjects;
                    foreach (IslandObjectOld islandObject in pairIslandObjects)
                    {
                        if (islandObject == null)
                            continue;

                        // Only an InventoryId above 1 removes a storage, so the -1 set by
                        // CreateById and the values 0 and 1 leave storages alone. Example: an
                        // object with InventoryId 7 removes storage 7 if it exists, and a missing
                        // key is ignored.
                        if (islandObject.InventoryId > 1)
                        {
                            Debug.Log(string.Format("migrate object {0} with inventory id {1} for island {2}", islandObject.Id, islandObject.InventoryId, islandId));
                            if (storageState.Storages.ContainsKey(islandObject.InventoryId))
                            {
                                storageState.Storages.Remove(islandObject.InventoryId);
                            }
                        }
                       
                    }

                }
            }
            
            // Storage bytes are written once, after every island has been visited.
            saves[storageStateHash] = Serializer.Serialize(storageState);
        }
            
        [MessagePackObject]
        public class IslandObjectOld
        {
            [Key(0)] public int Id;
            [Key(1)] public bool IsAlive;
            [Key(2)] public int InventoryId;
            [Key(3)] public SharedVector3 DieCoords;
            [Key(4)] public bool AlreadyInteracted;

            /// <summary>
            /// A new object starts alive with InventoryId -1, which is below the threshold the
            /// migration uses for removing storages.
            /// </summary>
            public static IslandObjectOld CreateById(int id)
            {
                return new IslandObjectOld()
                {
                    Id = id,
                    IsAlive = true,
                    InventoryId = -1,
                    DieCoords = null
                };
            }
        }

        [MessagePackObject]
        public class SphereInfoOld
        {
            [Key(0)] public int Seed;
            [Key(1)] public IslandObjectOld[] IslandObjects;
        }
        
        
        /// <summary>
        /// Info maps island id to sphere id to sphere info, the shape the migration loops walk.
        /// </summary>
        [MessagePackObject]
        public class IslandObjectStateOld
        {
            [Key(0)] public Dictionary<string, Dictionary<int, SphereInfoOld>> Info;
            [Key(1)] public Dictionary<string, long> TimeStamps;
            [Key(2)] public string CurrentIsland;
            [Key(3)] public PlayerDieInfo DieInfo;
            [Key(4)] public bool FirstIslandExited;
        }
    }
    
    
    
    /// <summary>
    /// Converts the old equipment layout, which had separate main weapon, fast slot and bag fields,
    /// into the current EquipmentModuleState slot set.
    /// </summary>
    public class VersionOneMigrator
    {
        public static void Migrate(ConcurrentDictionary<int, byte[]> saves)
        {
            // A fresh shared logic instance, built with null, serves only as the source of a
            // default EquipmentModuleState; slots the old save did not fill keep those defaults.
            SharedLogicCore sl = global::ConcreteSharedLogic.ConcreteSLCreater.CreateNewSharedLogic(null);
            sl.UpdateSerializedState();

            if (!saves.ContainsKey(ConcretHashMaps.TypeToHashMap[typeof(EquipmentModule)]))
                return;
            int hash = ConcretHashMaps.TypeToHashMap[typeof(EquipmentModule)];
            byte[] buffer = saves[hash];
            EquipmentModuleStateOld oldState = Serializer.Deserialize<EquipmentModuleStateOld>(buffer);
            EquipmentModuleState newState = sl.Get<EquipmentModule>().GetInfo();

            // The fast slot is written only when it has a non-empty Id, and its Count is passed
            // for both count arguments of SetAt.
            if (oldState.FastUsagSlot != null && !String.IsNullOrEmpty(oldState.FastUsagSlot.Id))
            {
                newState.Equips.SetAt((byte)EquipType.fastslot,
                    oldState.FastUsagSlot.Id,
                    oldState.FastUsagSlot.Count,
                    oldState.FastUsagSlot.Count,
                    oldState.FastUsagSlot.Durability);
            }

            // An entry whose Id is "weapon_hand" is not copied into the weapon slot.
            if (oldState.MainWeapon != null && !String.IsNullOrEmpty(oldState.MainWeapon.Id) &&
                !oldState.MainWeapon.Id.Equals("weapon_hand"))
            {
                newState.Equips.SetAt((byte)EquipType.weapon,
                    oldState.MainWeapon.Id,
                    1,
                    1,
                    oldState.MainWeapon.Durability);
            }

            // The old bag stored only an id, so it is written with count 1 and durability 0.
            if (!String.IsNullOrEmpty(oldState.BugSlot))
            {
                newState.Equips.SetAt((byte)EquipType.bag,
                    oldState.BugSlot,
                    1,
                    1,
                    0);
            }

            // Entries of the old Equips dictionary are written last, each at its EquipType cast to
            // byte, with count 1 and its own durability; null entries are skipped.
            foreach (var state in oldState.Equips)
            {
                if(state.Value == null)
                    continue;
                newState.Equips.SetAt((byte)state.Key,
                    state.Value.Id,
                    1,
                    1,
                    state.Value.Durability);
            }

            saves[hash] = Serializer.Serialize(newState);
        }

        /// <summary>
        /// Only Id, Durability and SafeCount are read from the old bytes (Keys 0 to 2); members
        /// marked IgnoreMember are not serialized.
        /// </summary>
        [MessagePackObject]
        public class WithDurabilitySerializedItem : IDurabityble
        {
            [Key(0)]
            public string Id;

            [Key(1)]
            public int Durability;

            [IgnoreMember]
            public float TotalDurability;

            [IgnoreMember]
            public byte Count
            {
                // Count reads and writes through SafeCount, so the serialized value lives at Key
                // 2.
                get => SafeCount.Value;
                set => SafeCount.Value = value;
            }

            [IgnoreMember]
            public int Armor;

            [Key(2)]
            public SafeByte SafeCount = new SafeByte();
            
            /// <summary>
            /// Returns a fixed 100 regardless of the Durability field.
            /// </summary>
            public int GetDurability()
            {
                return 100;
            }
        }

        [MessagePackObject]
        public class EquipmentModuleStateOld
        {
            [Key(0)] public Dictionary<EquipType, WithDurabilitySerializedItem> Equips;
            [Key(1)] public WithDurabilitySerializedItem MainWeapon;
            [Key(2)] public WithDurabilitySerializedItem FastUsagSlot;
            [Key(3)] public string BugSlot;
        }

    }
    
    /// <summary>
    /// Old skill points layout, stored as a plain unsigned value and converted to a SafeInt by
    /// VersionTwoMigrator.
    /// </summary>
    [MessagePackObject]
    public sealed class SkillpointsStateOld 
    {
        [Key(0)] public UInt32 Value;
    }
    
    /// <summary>
    /// Old energy layout with a plain int CurrentEnergy; the other fields carry over unchanged.
    /// </summary>
    [MessagePackObject]
    public class EnergyOld
    {
        [Key(0)] public int CurrentEnergy;
        [Key(1)] public int MaxEnergy;
        [Key(2)] public long TimeToGetEnergy;
        [Key(3)] public long StartEnergyRefreshTime;
        [Key(4)] public long EnergyRewardTimerStart;
        [Key(5)] public int EnergyRewardCount;
    }
    
    //MAIL
    [MessagePackObject]
    public class MailObjectOld
    {
        /// <summary>
        /// Same fields as the migrated MailObject, except Count is a plain int here and becomes a
        /// SafeInt.
        /// </summary>
        [Key(0)] public string ItemId;
        [Key(1)] public int Count;
        [Key(2)] public long StartTime;
        [Key(3)] public long lifeTime;
        [Key(4)] public bool IsFromShop;
        [Key(5)] public bool IsLootBox;
    }

    [MessagePackObject]
    public class MailStorageObjectOld
    {
        [Key(0)] public List<MailObjectOld> MailObjects;
    }
    
    /// <summary>
    /// Converts the skill points, energy and mail storage entries from plain numbers to SafeInt
    /// wrappers; each block runs only if its module's entry exists, independently of the others.
    /// </summary>
    public class VersionTwoMigrator
    {
        public static void Migrate(ConcurrentDictionary<int, byte[]> saves)
        {
            SharedLogicCore sl = global::ConcreteSharedLogic.ConcreteSLCreater.CreateNewSharedLogic(null);
            sl.UpdateSerializedState();

            #region SkillpointsModule
            if (saves.ContainsKey(ConcretHashMaps.TypeToHashMap[typeof(SkillpointsModule)]))
            {
                int hash = ConcretHashMaps.TypeToHashMap[typeof(SkillpointsModule)];
                byte[] buffer = saves[hash];
                SkillpointsStateOld oldState = Serializer.Deserialize<SkillpointsStateOld>(buffer);
                SkillpointsState newState = new SkillpointsState
                {
                    Value = new SafeInt()
                };
                int value = 0;
                // Values of 999 and above are reset to 0, which also keeps the cast to int in
                // range. Example: 42 stays 42, while 5000 becomes 0.
                if (oldState.Value < 999)
                {
                    value = (int) oldState.Value;
                }
                
                newState.Value.Value = value;
                saves[hash] = Serializer.Serialize(newState);
            }

            #endregion

            #region Energy
            if (saves.ContainsKey(ConcretHashMaps.TypeToHashMap[typeof(EnergyModule)]))
            {
                int hash = ConcretHashMaps.TypeToHashMap[typeof(EnergyModule)];
                byte[] buffer = saves[hash];
                EnergyOld oldState = Serializer.Deserialize<EnergyOld>(buffer);
                // CurrentEnergy is wrapped in a new SafeInt; every other field is copied one to
                // one.
                Energy newState = new Energy
                {
                    CurrentEnergy = new SafeInt()
                };
                newState.EnergyRewardCount = oldState.EnergyRewardCount;
                newState.CurrentEnergy.Value = oldState.CurrentEnergy;
                newState.EnergyRewardTimerStart = oldState.EnergyRewardTimerStart;
                newState.MaxEnergy = oldState.MaxEnergy;
                newState.StartEnergyRefreshTime = oldState.StartEnergyRefreshTime;
                newState.TimeToGetEnergy = oldState.TimeToGetEnergy;
                
                saves[hash] = Serializer.Serialize(newState);
            }

            #endregion

            #region MailStorageModule

            if (saves.ContainsKey(ConcretHashMaps.TypeToHashMap[typeof(MailStorageModule)]))
            {
                int hash = ConcretHashMaps.TypeToHashMap[typeof(MailStorageModule)];
                byte[] buffer = saves[hash];
                MailStorageObjectOld oldState = Serializer.Deserialize<MailStorageObjectOld>(buffer);
                MailStorageObject newState = new MailStorageObject();
                newState.MailObjects = new List<MailObject>();

                // Mail items are converted in their saved order, so the new list keeps the same
                // order.
                for (int i = 0; i < oldState.MailObjects.Count; i++)
                {
                    MailObjectOld oldMailObjectState = oldState.MailObjects[i];
                    MailObject newMailObject = new MailObject();
                    newMailObject.Count = new SafeInt();
                    newMailObject.Count.Value = oldMailObjectState.Count;
                    newMailObject.ItemId = oldMailObjectState.ItemId;
                    newMailObject.IsFromShop = oldMailObjectState.IsFromShop;
                    newMailObject.IsLootBox = oldMailObjectState.IsLootBox;
                    newMailObject.lifeTime = oldMailObjectState.lifeTime;
                    newMailObject.StartTime = oldMailObjectState.StartTime;
                    
                    newState.MailObjects.Add(newMailObject);
                }
                
                saves[hash] = Serializer.Serialize(newState);
            }

            #endregion
        }
    }

}
