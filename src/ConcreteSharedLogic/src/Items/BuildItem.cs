/*
 * Build item row; its icon name is built from build type and level, e.g. type X at level 2 gives
 * X_2_icon.
 */
using ExportLib;
using System.Collections.Generic;
using UnityEngine;

namespace ConcreteSharedLogic.src.Items
{
    [GooglePageRef("BUILDITEMS")]
    public class BuildItem : Localizable
    {
        public BuildType BuildType;
        public int Level;
        public Dictionary<string, int> Resources;
        
        public Sprite LoadIcon()
        {
            return GameItem.LoadIcon(BuildType + "_" + Level + "_icon");
        }
    }
}
