using ConcreteSharedLogic.src.Items;
using ExportLib;
using System.Collections.Generic;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    /// <summary>
    /// Requirements map an item ID to the amount needed. CraftRecipesHashMap keys these recipes by
    /// the hash of ProductId, so ProductId must be unique.
    /// </summary>
    [GooglePageRef("CRAFT")]
    public class CraftRecipe
    {
        public string ProductId;
        public int Count;
        public Dictionary<string, int> Requirements;
        public int CraftTimeInSeconds;
        /// <summary>
        /// Стоимость в звездах для открытия рецепта. 0 если открыт или Требуемый уровень не достигнут
        /// </summary>
        public int OpenCost;
        /// <summary>
        /// Требуемый для Крафта Уровень 
        /// </summary>
        public int RequiredLevel;
        //Возможных крафтов за сессию 0 - безлимит
        public int Limit;
        ///Рецепт изначально открыт.
        public bool IsOpened;
    }

    /// <summary>
    /// One entry per Day, whose Reward maps an item ID to a count.
    /// </summary>
    [GooglePageRef("DAILYBONUS")]
    public class DailyRewardConfig
    {
        public int Day;
        public Dictionary<string, int> Reward;
    }
}
