/*
 * Sets up a chest on an island from its saved state. A dead chest is destroyed. A live one gets or
 * reuses a storage, configures its BoxInteraction and is saved back. A chest not yet interacted
 * with shows its VFX until the box's EndAction runs, which also removes single-use chests.
 */
using Core.Interactions.Concrete;
using IslandGeneration;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;

namespace Core.Environments
{
	[RequireComponent(typeof(BoxInteraction))]
	public class IslandBox : MonoBehaviour, IIslandObject
	{
		[SerializeField] private ChestVFX _chestVFX;

		private int _inventoryId;
		private int _index;
		private int _objectHash;

		private IslandChests _def;
		private IslandObject _currentObject;

		public void SetState(IslandObjectConfig data, IslandObject objec)
		{
			if (!objec.IsAlive)
			{
				Destroy(gameObject);
				return;
			}

			_index = data.ObjectID;
			_objectHash = data.ComputeHash();
			_currentObject = objec;
			_def = Definitions.GetIIslandSpawnable(data.ConfigID) as IslandChests;

			// An InventoryId below 2 gets a new storage filled from the chest's drop table; any
			// other id is reused.
			if (objec.InventoryId < 2)
			{
				var storagesModule = UnitySharedLogic.Instance.SharedLogic.Get<StoragesModule>();
				_inventoryId = storagesModule.RegisterStorage(_def.Slots);

				var drop = UnitySharedLogic.Instance.SharedLogic.Get<DropModule>().GetDrop(_def.DropTableID);

				foreach (var item in drop.Items)
				{
					storagesModule.Add(_inventoryId, item.ID, item.Count, 0, item.DurabilityMult);
				}
			}
			else
			{
				_inventoryId = objec.InventoryId;
			}

			var box = GetComponent<BoxInteraction>();
			box.FurnitureType = _def.DropToMailStorage ? FurnitureType.mailStorageBox : FurnitureType.box;
			box.Id = _inventoryId;
			// The id is stored in the object before saving, so later loads take the reuse branch.
			objec.InventoryId = _inventoryId;
			box.SetObjectToSave(data.ObjectID, data.ObjectID, objec);
			
			box._boxNameKey = Definitions.GetIIslandSpawnable(data.ConfigID).GetId();
			
			UnitySharedLogic.Instance.SharedLogic.Get<IslandObjectsModule>().UpdateObjectInfo(SceneNames.CurrentScene,
				_index, objec, false);

			// EndAction is set only past this check, so without a ChestVFX the single-use removal
			// below never runs.
			if (_chestVFX == null)
			{
				return;
			}

			if (box.AlreadyInteracted)
			{
				_chestVFX.DisableEffect();
			}
			else
			{
				_chestVFX.InitEffect(_def.VFX);

				box.EndAction = () =>
				{
					if (_chestVFX != null)
					{
						_chestVFX.DisableEffect();
					}
					
					if (_def.IsSingleUse)
					{
						RegisterDeath();
						Destroy(gameObject);
					}

					return;
				};
			}
		}

		/// <summary>
		/// Marks the chest as interacted and dead, then saves it for the current scene.
		/// </summary>
		private void RegisterDeath()
		{
			_currentObject.AlreadyInteracted = true;
			_currentObject.IsAlive = false;
			UnitySharedLogic.Instance.SharedLogic.Get<IslandObjectsModule>().UpdateObjectInfo(SceneNames.CurrentScene,
				_index, _currentObject, false);
		}
	}
}
