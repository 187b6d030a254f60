/*
 * A plain data row bound to the PUSH page: an id and a long offset.
 */
using ExportLib;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    [GooglePageRef("PUSH")]
    public class PushConfig
    {
        public string Id;
        public long Offset;
    }
}
