/*
 * Notifies noize listeners near a transform. Execute finds colliders within a radius on the given
 * layers, ignoring triggers, and calls Listen on each cached AbstractNoizable whose transform owns
 * a hit collider. Undo does nothing.
 */
using Core.Noize;
using UnityEngine;

namespace Core.Commands
{
	public class CmdNoize : Command
	{
		private CmdNoize(Transform targetTransform, float radius, LayerMask layers)
		{
			_targetTransform = targetTransform;
			_radius = radius;
			_layers = layers;
		}

		public static CmdNoize Get(Transform targetTransform, float radius, LayerMask layers)
		{
			return new CmdNoize(targetTransform, radius, layers);
		}

		public override void Execute()
		{
			// Only the first 100 colliders fit in the reused buffer. A collider counts only when
			// it sits on the noizable's own transform, not on a child.
			var numberOfHits = Physics.OverlapSphereNonAlloc(_targetTransform.position, _radius, _hits, _layers,
				QueryTriggerInteraction.Ignore);
			for (var i = 0; i < numberOfHits; i++)
			{
				for (var j = 0; j < AbstractNoizable.NoizablesCache.Count; j++)
				{
					if (AbstractNoizable.NoizablesCache[j].transform == _hits[i].transform)
					{
						AbstractNoizable.NoizablesCache[j].Listen();
						break;
					}
				}
			}
		}

		public override void Undo()
		{
		}

		private readonly float _radius;
		private readonly LayerMask _layers;
		private readonly Transform _targetTransform;
		private readonly Collider[] _hits = new Collider[100];
	}
}
