// Stand-in for UnityEngine's Collider, BoxCollider, CharacterController, Physics and NavMeshAgent (not Unity's code): colliders are points at their transform, a sphere query finds the enabled ones of active objects in its radius, a controller's move shifts its transform.
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal,
        Ignore,
        Collide,
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
    }

    public class BoxCollider : Collider
    {
    }

    public class CharacterController : Collider
    {
        public float slopeLimit { get; set; }
        public float stepOffset { get; set; }
        public float skinWidth { get; set; }
        public float minMoveDistance { get; set; }
        public Vector3 center { get; set; }
        public float radius { get; set; }
        public float height { get; set; }

        /// <summary>
        /// Moves the transform by the whole motion with no collision checks and no CollisionFlags
        /// result, unlike Unity's controller.
        /// </summary>
        public void Move(Vector3 motion) => transform.position += motion;
    }

    public static class Physics
    {
        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            // Only the collider's transform point is tested against the radius, while Unity tests
            // the collider's shape.
            var found = Object.FindObjectsOfType<Collider>()
                .Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0)
                .Where(c => !(c.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore))
                .Where(c => Vector3.Distance(c.transform.position, position) <= radius)
                .Take(results.Length).ToArray();
            found.CopyTo(results, 0);
            return found.Length;
        }
    }
}

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float baseOffset { get; set; }
        public float speed { get; set; }
        public float angularSpeed { get; set; }
        public float acceleration { get; set; }
        public float stoppingDistance { get; set; }
        public bool autoBraking { get; set; }
        public float radius { get; set; }
        public float height { get; set; }
        public int avoidancePriority { get; set; }
    }
}
