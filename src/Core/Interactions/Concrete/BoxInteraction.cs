using System;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI.Inventory;
using UnityEngine;

namespace Core.Interactions.Concrete
{
	/// <summary>
	/// A chest: a box opens its storage in the inventory's container mode, a mail box sends its
	/// loot to mail. Opening is saved with the island object; EndAction runs once the chest is left
	/// empty.
	/// </summary>
	public class BoxInteraction : Interaction
	{
		public FurnitureType FurnitureType;
		public int Id;
		public string _boxNameKey;
		public Action EndAction;

		private int _index;
		private IslandObject _objectToSave;
		private InventoryView _openedView;

		public bool AlreadyInteracted => _objectToSave != null && _objectToSave.AlreadyInteracted;

		public void SetObjectToSave(int index, int objectId, IslandObject objectToSave)
		{
			_index = index;
			_objectToSave = objectToSave;
		}

		public override void Interact()
		{
			var sharedLogic = UnitySharedLogic.Instance.SharedLogic;
			if (FurnitureType == FurnitureType.mailStorageBox)
			{
				sharedLogic.Get<IslandObjectsInteractionResolver>().DropFromObjectStorageToMailStorage(Id);
				var storages = sharedLogic.Get<StoragesModule>();
				for (var i = 0; i < storages.GetAllElements(Id).Count; i++)
				{
					storages.RemoveAt(Id, i, true);
				}
			}
			else
			{
				_openedView = SimpleUI.SimpleUI.Instance.GetOrCreate<InventoryView>();
				_openedView.ShowWithOtherStorage(Id, _boxNameKey);
			}

			_objectToSave.AlreadyInteracted = true;
			sharedLogic.Get<IslandObjectsModule>().UpdateObjectInfo(SceneNames.CurrentScene, _index, _objectToSave);
			if (_openedView == null)
			{
				OnClosed();
			}
		}

		private void Update()
		{
			if (_openedView != null && !_openedView.gameObject.activeInHierarchy)
			{
				_openedView = null;
				OnClosed();
			}
		}

		private void OnClosed()
		{
			if (EndAction != null && UnitySharedLogic.Instance.SharedLogic.Get<StoragesModule>().IsEmpty(Id))
			{
				EndAction();
			}
		}
	}
}
