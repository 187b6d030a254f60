/*
 * A GameItem subtype bound to the RESOURCES page that adds one integer, BaseFuelTime.
 */
using ConcreteSharedLogic.src.Items;
using ExportLib;
using UnityEngine;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    [GooglePageRef("RESOURCES")]
    public class ResourceGameItem : GameItem
    {
        public int BaseFuelTime;
    }
}
