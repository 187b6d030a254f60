/*
 * Place builds a bare GameObject named after the furniture definition, adds a box collider so the
 * object can be hit and targeted, positions it and keeps the build container. Start then fires the
 * static tutorial hook. Interact reads that container to decide what the inventory view shows: a
 * FabriqueId of zero means a plain storage box; otherwise the station's state in FabriquesModule
 * chooses between the repair trade from BrokenFabriquesModule and the station view. Interact reads
 * the container without a check, so the object must be made through Place.
 */
using System;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using Core.Interactions;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI.Inventory;
using UnityEngine;

namespace Core.Building
{
    /// <summary>
    /// A furniture placed in the world; placing one is told to the tutorial. Interact opens the
    /// inventory with its box's storage, its station, or a broken station's repair trade.
    /// </summary>
    public class FurnUnit : Interaction
    {
        /// <summary>
        /// Starts as an empty delegate, so the call in Start never meets null even when nothing has
        /// subscribed.
        /// </summary>
        public static Action OnTutorBuild = delegate { };

        private BuildContainer _container;

        public static FurnUnit Place(BuildContainer container)
        {
            var unit = new GameObject(Definitions.Get<FurnituresItems>(container.BuildID).Id).AddComponent<FurnUnit>();
            unit.gameObject.AddComponent<BoxCollider>();
            unit.transform.position = container.Position.ToVector3();
            unit._container = container;
            return unit;
        }

        private void Start()
        {
            OnTutorBuild();
        }

        public override void Interact()
        {
            var sharedLogic = UnitySharedLogic.Instance.SharedLogic;
            var view = SimpleUI.SimpleUI.Instance.GetOrCreate<InventoryView>();
            var nameKey = Definitions.Get<FurnituresItems>(_container.BuildID).GetNameKey();
            // Zero means the furniture has no station; RegisterFabrique hands out ids from 1
            // upward, so a real station never has id 0.
            if (_container.FabriqueId == 0)
            {
                view.ShowWithOtherStorage(_container.StorageId, nameKey);
            }
            else if (sharedLogic.Get<FabriquesModule>().GetConcreteFabriqueinfo(_container.FabriqueId).StateOfFabrique == FabriqueState.Broken)
            {
                view.ShowWithTrade(sharedLogic.Get<BrokenFabriquesModule>().GetTradeIdByFabrique(_container.FabriqueId), nameKey);
            }
            else
            {
                view.ShowWithFabrique(_container.FabriqueId);
            }
        }
    }
}
