/*
 * A plain data row bound to the BaseTierDrop page: tier and block ids and a float weight.
 */
using ExportLib;
using SharedLogic.ConcreteSharedLogic.Items;
using UnityEngine;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    [GooglePageRef("BaseTierDrop")]
    public class TierDiceDef
    {
        public string TierId;
        public string BlockId;
        public float Weight;
    }
}
