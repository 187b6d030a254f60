using UnityEngine;
using Core.Character;
using Core.Character.AI;
using Core.Weapons;
using Core.Environments;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class PirateGenerator : MonoBehaviour
{
    [ContextMenu("Generate")]
    public void Generate()
    {
        var controller = gameObject.AddComponent<CharacterController>();
        controller.enabled = false;
        controller.slopeLimit = 45.0f;
        controller.stepOffset = 0.3f;
        controller.skinWidth = 0.08f;
        controller.minMoveDistance = 0.001f;
        controller.center = new Vector3(0, 1.08f, 0);
        controller.radius = 0.6f;
        controller.height = 2.0f;
        controller.enabled = true;

        var agent = gameObject.AddComponent<UnityEngine.AI.NavMeshAgent>();
        agent.enabled = false;
        agent.baseOffset = -0.125f;
        agent.speed = 2;
        agent.angularSpeed = 25;
        agent.acceleration = 8;
        agent.stoppingDistance = 0.05f;
        agent.autoBraking = true;
        agent.radius = 0.5f;
        agent.height = 2;
        agent.avoidancePriority = 50;
        agent.enabled = true;

        CharacterMover mover = gameObject.AddComponent<CharacterMover>();
        CharacterStats stats = gameObject.AddComponent<CharacterStats>();
        CharacterAttacker attacker = gameObject.AddComponent<CharacterAttacker>();
        HumanoidInput input = gameObject.AddComponent<HumanoidInput>();
        WeaponChanger changer = gameObject.AddComponent<WeaponChanger>();
        DieController dieController = gameObject.AddComponent<DieController>();
        EnemyWeapon weapon = gameObject.AddComponent<EnemyWeapon>();
        MoveStyleManager styleManager = gameObject.AddComponent<MoveStyleManager>();
        IslandMob mob = gameObject.AddComponent<IslandMob>();
        Effects.ImpactEffect impactEffect = gameObject.AddComponent<Effects.ImpactEffect>();
    }
}
