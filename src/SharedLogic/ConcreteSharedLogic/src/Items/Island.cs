/*
 * An island definition row bound to the ISLAND page. Copy uses MemberwiseClone, so the copy shares
 * the Resources array and the Requirements dictionary with the original. LoadIslandSprite loads a
 * Sprite from ILLUSTRATIONS/ plus a name, and the instance overload passes IslandImage.
 */
using ConcreteSharedLogic.src.Items;
using System.Collections.Generic;
using UnityEngine;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    [ExportLib.GooglePageRef("ISLAND")]
    public class Island : Localizable
    {
        public string[] Resources;
        public Dictionary<string, int> Requirements;
        public int Difficult;
        public string SceneName;
        public string Region;
        public bool Enabled;
        public string IslandImage;
        public StartTripUI.IslandType IslandType;

        public Island()
        {
        }

        public Island Copy()
        {
            return MemberwiseClone() as Island;
        }

        public Sprite LoadIslandSprite()
        {
            return LoadIslandSprite(IslandImage);
        }

        public static Sprite LoadIslandSprite(string spriteName)
        {
            return UnityEngine.Resources.Load<Sprite>(string.Format("ILLUSTRATIONS/{0}", spriteName));
        }
    }
}
