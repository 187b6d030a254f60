/*
 * A mob row bound to the MOBS page, with combat stats, drop ids and a prefab name. As an
 * IIslandSpawnable it returns the Id inherited from Localizable and its PrefabName.
 */
using ConcreteSharedLogic.src.Items;
using ExportLib;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    [GooglePageRef("MOBS")]
    public class MobsDef : Localizable, IIslandSpawnable
    {
        public float HP;
        public float DMG;
        public float AttackSpd;
        public float MoveSpeedKoeff;
        public float WalkSpeedKoeff;
        public int exp;
        public string[] DropId;
        public string PrefabName;
        public int Slots;

        public string GetId()
        {
            return Id;
        }

        public string GetPrefabName()
        {
            return PrefabName;
        }
    }
}
