using Core.Environments;
using Core.Interactions;
using UnityEngine;

namespace Core.Character.FirstPersonHands
{
	/// <summary>
	/// Holds the object in reach that the player faces most directly: something to interact with
	/// or a mob, within the view angle.
	/// </summary>
	public class FPTargetFinder : MonoBehaviour
	{
		[SerializeField] private float _reach = 3f;
		[SerializeField] private float _viewAngle = 60f;

		private readonly Collider[] _hits = new Collider[32];

		public GameObject Target { get; private set; }

		private void Update()
		{
			Target = null;
			var bestAngle = _viewAngle;
			var count = Physics.OverlapSphereNonAlloc(transform.position, _reach, _hits, ~0, QueryTriggerInteraction.Ignore);
			for (var i = 0; i < count; i++)
			{
				var candidate = _hits[i].gameObject;
				if (candidate.GetComponent<Interaction>() == null && candidate.GetComponent<AbstractMob>() == null)
				{
					continue;
				}

				var direction = candidate.transform.position - transform.position;
				direction.y = 0f;
				var angle = Vector3.Angle(transform.forward, direction);
				if (angle <= bestAngle)
				{
					bestAngle = angle;
					Target = candidate;
				}
			}
		}

		private void OnDisable()
		{
			Target = null;
		}
	}
}
