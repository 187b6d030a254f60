/*
 * A row bound to the PREBUILDS page whose GetSprite loads Icon through GameItem.LoadIcon.
 * BrokenFabriquesModule looks these rows up by ProductID.
 */
using ExportLib;
using ConcreteSharedLogic.src.Items;
using UnityEngine;

namespace SharedLogic.ConcreteSharedLogic.src.Items
{
    [GooglePageRef("PREBUILDS")]
    public class PreBuilds : Localizable
    {
        public string DropID;
        public string ProductID;
        public string Icon;

        public Sprite GetSprite()
        {
            return GameItem.LoadIcon(Icon);
        }
    }
}
