/*
 * A durable, usable game item row bound to the TOOLS page. LoadPrefab loads a GameObject from
 * Resources at Tools/ plus PrefabName. GetDurability returns the Durability field, which
 * GameItemStorage uses as the base durability of new stacks.
 */
using ExportLib;
using SharedLogic.ConcreteSharedLogic.Items;
using SharedLogic.ConcreteSharedLogic.src.Items;
using System;
using UnityEngine;

namespace ConcreteSharedLogic.src.Items
{
    [GooglePageRef("TOOLS")]
    public class ToolsGameItem : GameItem, IDurabityble, IUsable
    {
        public string PrefabName;
        public float Damage;
        public float CritMultiplier;
        public float Ats;
        public int Durability;
        public int Tier;
        public ToolTypes ToolType;
        public float Range;
        public CrosshairType CrosshairType;

        public GameObject LoadPrefab()
        {
            return Resources.Load<GameObject>("Tools/" + PrefabName);
        }

        public int GetDurability()
        {
            return Durability;
        }
    }
}
