/*
 * Models a choppable island resource whose saved state lives in the island objects module.
 * SetState sizes it from its prefab definition. It then either revives a renewable dead object,
 * writing it back as alive, or destroys a dead one. Each Extract spends one chop, plays a sound
 * and grants XP. The last chop stops the chop interaction, saves the object as dead, tells the
 * interaction resolver and removes the object through its destroyer or Destroy. Start must run
 * before Extract, because Extract uses the experience module that Start caches.
 */
using System.Collections.Generic;
using Anal;
using Core.Audio;
using Core.Interactions.Concrete;
using IslandGeneration;
using MiniMap;
using ConcreteSharedLogic.src;
using ConcreteSharedLogic.src.Items;
using ConcreteSharedLogic.Modules;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;

namespace Core.Environments
{
	public class InteractableIslandObject : MonoBehaviour, IIslandObject, IExtractable
	{
		private MiniMapReceiver _miniMapReceiver;

		private int _index;
		private int _objectHash;

		[SerializeField] private IDestoryable _destoryer;
		private IslandObjectsInteractionResolver _islandObjectsInteractionResolver;
		private ExperienceModule _experienceModule;
		private IslandObjectSoundController _soundController;
		
		/// <summary>
		/// This is only a default, since SetState replaces it with the prefab's ChopCount.
		/// </summary>
		[SerializeField] private int _chopCount = 4;
		[SerializeField] private int _expCount;
		[SerializeField] private string _id;
		[SerializeField] private int _durabilityCost = 1;
		[SerializeField] private bool _isRenewable;

		private Dictionary<string, int> _drop;

		private void Start()
		{
			_islandObjectsInteractionResolver = UnitySharedLogic.Instance.SharedLogic.Get<IslandObjectsInteractionResolver>();
			_miniMapReceiver = GetComponent<MiniMapReceiver>();
			_experienceModule = UnitySharedLogic.Instance.SharedLogic.Get<ExperienceModule>();
			// An assigned destroyer is kept; otherwise one on this object is looked up.
			if (_destoryer == null)
			{
				_destoryer = GetComponent<IDestoryable>();
			}

			_soundController = GetComponent<IslandObjectSoundController>();
		}

		public int GetRemainingChopCount()
		{
			return _chopCount;
		}
		
		public void SetState(IslandObjectConfig config, IslandObject objec)
		{
			IslandPrefabs prefab = Definitions.GetIIslandSpawnable(config.ConfigID) as IslandPrefabs;

			_chopCount = prefab.ChopCount;
			_expCount = prefab.ExpForChop;
			_id = config.ConfigID;
			_index = config.ObjectID;
			_objectHash = config.ComputeHash();
			_durabilityCost = prefab.DurabilityCost;

			_isRenewable = config.IsRenewable;
			
			// A renewable dead object comes back when no timestamp is stored for its index or its
			// renew time has passed. If the island info or its timestamp map is missing, it falls
			// through and is destroyed below.
			if (_isRenewable && !objec.IsAlive)
			{
				IslandState islandInfo = UnitySharedLogic.Instance.SharedLogic.Get<IslandObjectsModule>()
					.GetIslandInfo(SceneNames.CurrentScene);
				
				if (islandInfo?.RenewableObjectsTimestamps is not null)
				{
					if (!islandInfo.RenewableObjectsTimestamps.ContainsKey(_index) || CanRenewByTime(islandInfo, config))
					{
						RegisterRenew();
						// Returning here keeps the revived object in the scene.
						return;
					}
				}
			}

			if (!objec.IsAlive)
			{
				Destroy(gameObject);
			}
		}

		private bool CanRenewByTime(IslandState islandInfo, IslandObjectConfig config)
		{
			// For example, a stored timestamp of 1000 and a TimeToRenew of 300 allow renewing once
			// the shared time reaches 1300.
			return islandInfo.RenewableObjectsTimestamps[_index] + config.TimeToRenew <= SharedLogic.SharedLogic.src.Core.SharedTime.GetTimestamp(true);
		}
		
		public int GetDurabilityCost()
		{
			return _durabilityCost;
		}
		
		private void RegisterRenew()
		{
			UnitySharedLogic.Instance.SharedLogic.Get<IslandObjectsModule>().UpdateObjectInfo(SceneNames.CurrentScene, _index, new IslandObject()
			{
				Id = _index, IsAlive = true, Hash = _objectHash
			}, _isRenewable);
		}
		
		private void RegisterDeath()
		{
			UnitySharedLogic.Instance.SharedLogic.Get<IslandObjectsModule>().UpdateObjectInfo(SceneNames.CurrentScene, _index, new IslandObject()
			{
				Id = _index, IsAlive = false, Hash = _objectHash
			}, _isRenewable);
		}

		private void OnDisable()
		{
			// Both disabling and destroying this object flag the foam camera for an update.
			foamCamera.NeedUpdate = true;
		}

		private void OnDestroy()
		{
			foamCamera.NeedUpdate = true;
		}
		
		#region IExtractable

		public void Extract()
		{
			// A depleted object is finished already; further hits do nothing.
			if (_chopCount <= 0)
			{
				return;
			}

			if (_soundController)
			{
				_soundController.PlaySingle(SoundType.Extract);
			}

			_chopCount--;
			// This holds on every call that gets this far, so with a ChopCount of 4 all four hits
			// grant XP and the fourth finishes the object.
			if (_chopCount >= 0)
			{
				_experienceModule.AddXPByReason(_expCount);
			}

			if (_chopCount <= 0)
			{
				var chopInteraction = GetComponent<ChopInteraction>();
				if(chopInteraction != null)
				{
					chopInteraction.Stop();
					chopInteraction.OnFinish();
				}
				// Records the object as dead in the island objects module for the current scene.
				RegisterDeath();

				UnitySharedLogic.Instance.SharedLogic.Get<IslandObjectsInteractionResolver>().OnFinishInteractWith(_id);

				if (_destoryer != null)
				{
					_destoryer.DestroyThis();
					if (_miniMapReceiver != null)
					{
						// The minimap receiver is switched off only on the destroyer path, because
						// Destroy removes it along with the object.
						_miniMapReceiver.enabled = false;
					}
				}
				else
				{
					Destroy(gameObject);
				}
			}
		}

		public bool CanDropBePickuped()
		{
			return _islandObjectsInteractionResolver.CanBeDropPickupedToInventory(_id);
		}

		#endregion
	}
}
