/*
 * A plain data row bound to the BaseContainerDrop page: a drop id, a Slots string array and a
 * float weight.
 */
using ExportLib;
using SharedLogic.ConcreteSharedLogic.Items;
using UnityEngine;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    [GooglePageRef("BaseContainerDrop")]
    public class RootDiceDef
    {
        public string DropId;
        public string[] Slots;
        public float Weight;
    }
}
