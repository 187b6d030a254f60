/*
 * Drives a damageable island mob from a MobsDef. SetMob loads health and damage, and Update feeds
 * the definition's speeds to the humanoid input and animator. Damage applies armor and reports the
 * hit to the UI. On the first drop to zero health it also records the kill, grants XP and starts
 * the death. Enabled mobs stay in the shared AbstractMobs list.
 */
using System;
using System.Collections;
using System.Linq;
using Core.Character;
using Core.Character.AI;
using ConcreteSharedLogic.src;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using ConcreteSharedLogic.Modules;
using SharedLogic.ConcreteSharedLogic.src.Items;
using UnityEngine;

namespace Core.Environments
{

	public class AggroIslandMob : AbstractMob, IDamageable
	{
		public float DamageOfMob;

		private MobsDef _def;
		private bool _isAlive;
		private Animator _animator;
		private bool _containsSpeedParam;
		private bool _containsAttackSpeedParam;

		private HumanoidInput _humInput;

		[SerializeField] private GameObject _rangedAimPoint;

		/// <summary>
		/// Damage ignores any sender that carries this tag.
		/// </summary>
		public const string IgnoredTag = "Enemy";

		#region IDamageable

		public float Armor;
		public float Health;
		public bool IsDead;
		private float MagicKoeffForSpeed = 20;

		public override string GetMobID()
		{
			return _def == null ? "Undefined" : _def.Id;
		}

		public override float GetHealth()
		{
			return Health;
		}

		/// <summary>
		/// Runs as a coroutine. All child colliders are off for the first frame and come back on
		/// after one yield.
		/// </summary>
		private IEnumerator Start()
		{
			_humInput = GetComponent<HumanoidInput>();
			_animator = GetComponent<Animator>();
			// Checked once, so Update only sets parameters the animator actually has.
			_containsSpeedParam = _animator.parameters.Count(c => c.nameHash == AnimatorHashes.MoveSpeed) > 0;
			_containsAttackSpeedParam = _animator.parameters.Count(c => c.nameHash == AnimatorHashes.AttackSpeed) > 0;

			var colls = GetComponentsInChildren<Collider>();
			foreach (var coll in colls)
			{
				coll.enabled = false;
			}

			yield return null;

			foreach (var coll in colls)
			{
				coll.enabled = true;
			}
		}

		/// <summary>
		/// Must run before Damage or Update, since both read the definition.
		/// </summary>
		public void SetMob(MobsDef currentMob)
		{
			_def = currentMob;
			Health = _def.HP;
			DamageOfMob = _def.DMG;
		}

		public void Damage(float value, GameObject sender)
		{
			// it useful for some mobs. Example - earthquaked ogr, who shouldn't damage others ogr with earthquake.
			if (sender.CompareTag(IgnoredTag)) return;

			// Armor is a fraction of the hit, so Armor 0.25 turns 40 damage into 30.
			value -= Armor * value;
			Health = Mathf.Clamp(Health - value, 0, float.MaxValue);

			SimpleUI.DamageShower.Notify(GameLocalization.Localize(_def.GetNameKey()),
				Health, _def.HP, value,
				_def.DMG > 0
					  ? SimpleUI.EnemyType.Aggressive
					  : SimpleUI.EnemyType.Default);

			// IsDead makes the kill statistic, XP and death run once. Later hits still lower
			// health and still show damage.
			if (Health <= 0 && !IsDead)
			{
				IsDead = true;

				UnitySharedLogic.Instance.SharedLogic.Get<StatisticModule>()
								.StoreStatitic(ActionType.Kill, _def.Id, 1);

				// The object needs an IDieController component for the death call below.
				var dieController = GetComponent<IDieController>();

				UnitySharedLogic.Instance.SharedLogic.Get<ExperienceModule>()
								.AddXPByReason(_def.exp);
				_isAlive = false;
				
				dieController.DieWithDestroy(3.0f);

				Anal.AnalManager.MobDie(
					UnitySharedLogic.Instance.SharedLogic.Get<ExperienceModule>().GetLvl(),
					SceneNames.CurrentScene,
					_def?.Id
				);
			}
		}

		public override bool CanBeDamaged()
		{
			return !IsDead;
		}

		#endregion

		#region AbstractMob

		public override Transform GetRangedAimPoint()
		{
			return _rangedAimPoint.transform;
		}

		#endregion

		private void Update()
		{
			if (_containsSpeedParam)
				_humInput.SetSpeeds(_def.WalkSpeedKoeff, _def.MoveSpeedKoeff);
			
			if (_containsAttackSpeedParam)
				_animator.SetFloat(AnimatorHashes.AttackSpeed, 1 / _def.AttackSpd);
		}

		public bool CanBeCritical()
		{
			if (_humInput == null) return false;

			return _humInput.GetCanCrititcal();
		}

		public override bool IsHuman()
		{
			return true;
		}

		public override bool IsAgressive()
		{
			if (_humInput != null)
			{
				return _humInput.GetIsAgressive();
			}
			else return false;
		}

		private void OnEnable()
		{
			// Registration follows enabled state, so disabled mobs are left out of AbstractMobs.
			AbstractMobs.Add(this);
		}

		private void OnDisable()
		{
			AbstractMobs.Remove(this);
		}
	}
}
