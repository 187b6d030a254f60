/*
 * On every frame Update first turns the player. A set look-at target overrides stick and touch-pad
 * input and also stops walking; without a target, and unless IsLockMove is set, the touch pad
 * turns and the stick moves the CharacterController. Then, whatever the lock, Update reads the
 * finder's current target and fires interaction, attack and the harvester toggle when their
 * buttons are released. Start caches the controller, the finder, the harvester and the equipment
 * module, so these must exist before the first Update. Input is looked up by name in static
 * tables, and a missing name reads as zero or as not pressed.
 */
using ConcreteSharedLogic.src;
using Core.Character.InputSpace;
using Core.Environments;
using Core.Interactions;
using CustomInput;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using UnityEngine;

namespace Core.Character.FirstPersonHands
{
	/// <summary>
	/// The player's control from the HUD: the stick walks at the equipment's speed and the move
	/// style's pace, the touch pad turns, Interact acts on the finder's target, Attack hits it with
	/// the weapon, AutoHarvest switches the auto-harvester.
	/// </summary>
	[RequireComponent(typeof(CharacterController))]
	public class FirstPersonControl : MonoBehaviour
	{
		public enum MoveStyle
		{
			Walk,
			Crouch,
			Run
		}

		/// <summary>
		/// Static, so one flag locks every instance; it stops turning and walking but not
		/// interacting, attacking or toggling the harvester.
		/// </summary>
		public static bool IsLockMove;

		[SerializeField] private float _runSpeed = 5f;
		[SerializeField] private float _crouchSpeedKoeff = 0.5f;
		[SerializeField] private float _lookSpeed = 90f;

		private CharacterController _controller;
		private FPTargetFinder _finder;
		private PlayerAutoHarvester _harvester;
		private EquipmentModule _equipment;
		private Transform _lookAtTarget;

		/// <summary>
		/// Only Run gets full speed: Walk and Crouch both get the crouch factor in Update.
		/// </summary>
		public MoveStyle CurrentMoveStyle { get; private set; } = MoveStyle.Run;

		public void SetMoveStyle(MoveStyle style)
		{
			CurrentMoveStyle = style;
		}

		public void SetLookAtTarget(Transform target)
		{
			_lookAtTarget = target;
		}

		private void Start()
		{
			_controller = GetComponent<CharacterController>();
			_finder = GetComponent<FPTargetFinder>();
			// The true argument includes inactive objects, so a disabled harvester is still found
			// and the toggle can switch it on.
			_harvester = GetComponentInChildren<PlayerAutoHarvester>(true);
			_equipment = UnitySharedLogic.Instance.SharedLogic.Get<EquipmentModule>();
		}

		private void Update()
		{
			if (_lookAtTarget != null)
			{
				// Uses the player's own height for the target point, so the body turns only around
				// the vertical axis and never tilts.
				transform.LookAt(new Vector3(_lookAtTarget.position.x, transform.position.y, _lookAtTarget.position.z));
			}
			else if (!IsLockMove)
			{
				transform.Rotate(0f, Axis("Mouse X") * _lookSpeed, 0f);
				// Example: run speed 5, NormalizedSpeed 0.2, crouching gives 5 × 1.2 × 0.5 = 3
				// units per second; running gives 6.
				var speed = _runSpeed * (1f + _equipment.NormalizedSpeed()) * (CurrentMoveStyle == MoveStyle.Run ? 1f : _crouchSpeedKoeff);
				// Scaling by deltaTime keeps the speed per second whatever the frame rate.
				_controller.Move((transform.forward * Axis("Vertical") + transform.right * Axis("Horizontal")) * speed * Time.deltaTime);
			}

			var target = _finder.Target;
			var interaction = target != null ? target.GetComponent<Interaction>() : null;
			if (Pressed("Interact") && interaction != null)
			{
				interaction.Interact();
			}

			var mob = target != null ? target.GetComponent<AbstractMob>() : null;
			// The pattern match needs the mob to implement IDamageable, and CanBeDamaged must
			// agree; only then does the hit land and the equipment record the attack.
			if (Pressed("Attack") && mob is IDamageable damageable && mob.CanBeDamaged())
			{
				damageable.Damage(_equipment.GetAttackStat(), gameObject);
				_equipment.ProccedAttack();
			}

			if (Pressed("AutoHarvest"))
			{
				// Flipping enabled turns the harvester's own Update on or off.
				_harvester.enabled = !_harvester.enabled;
			}
		}

		private static float Axis(string axisName)
		{
			return CustomAxis.AllAxis.TryGetValue(axisName, out var axis) ? axis.GetAxisValue() : 0f;
		}

		private static bool Pressed(string buttonName)
		{
			// Fires on button release, so a held button acts once and not on every frame.
			return CustomButton.AllButtons.TryGetValue(buttonName, out var button) && button.GetButtonUp();
		}
	}
}
