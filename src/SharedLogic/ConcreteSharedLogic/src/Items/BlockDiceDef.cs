using ExportLib;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    /// <summary>
    /// A weighted drop entry. Its chance is Weight relative to the other entries in the same table.
    /// </summary>
    [GooglePageRef("BaseResDrop")]
    public class BlockDiceDef
    {
        /// <summary>
        /// Выбранный ресурс из бейс ресурсес с которым будем хешировать при отрисовке
        /// </summary>
        public string BlockId;

        /// <summary>
        /// Id
        /// </summary>
        public string Id;

        public int Count;
        /// <summary>
        /// /вес лута в таблице лута 
        /// </summary>
        public float Weight;

        /// <summary>
        /// Both multipliers are limited to the range 0 to 1 and become 1 when empty, so the default
        /// keeps full durability.
        /// </summary>
        [Range(0f, 1f)]
        [DefaultIfEmpty(1f)]
        public float DurabilityMinMult;

        [Range(0f, 1f)]
        [DefaultIfEmpty(1f)]
        public float DurabilityMaxMult;
    }

}
