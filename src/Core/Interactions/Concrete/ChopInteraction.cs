using System;
using ConcreteSharedLogic.src;
using Core.Commands;
using Core.Environments;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;

namespace Core.Interactions.Concrete
{
	/// <summary>
	/// Chopping: each press, while the drop fits in the inventory, spends the tool's durability,
	/// makes a noise the mobs around hear and extracts once.
	/// </summary>
	public class ChopInteraction : Interaction
	{
		public static Action OnTutorChop = delegate { };

		[SerializeField] private float _noizeRadius = 10f;

		public override void Interact()
		{
			var extractable = GetComponent<IExtractable>();
			if (!enabled || !DropFits(extractable))
			{
				return;
			}

			UnitySharedLogic.Instance.SharedLogic.Get<EquipmentModule>().ProceedInteract(extractable.GetDurabilityCost());
			CmdNoize.Get(transform, _noizeRadius, ~0).Execute();
			extractable.Extract();
		}

		public void Stop()
		{
			enabled = false;
		}

		public void OnFinish()
		{
			OnTutorChop();
		}
	}
}
