/*
 * Data row for a factory recipe: product, factory, output count, required amounts keyed by id, and
 * craft time in seconds.
 */
using ExportLib;
using System.Collections.Generic;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    [GooglePageRef("RECIPES")]
    public class FabriqueReciepes
    {
        public string RecipeId;
        public string ProductId;
        public string FactoryID;
        public int Count;
        public Dictionary<string, int> Requirements;
        public int CraftTimeInSeconds;
    }
}
