using Core.Commands;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SimpleUI
{
	/// <summary>
	/// The HUD's pop-up for a hit: the mob's name in its kind's colour, its health bar and the
	/// damage dealt. It hides itself after its time.
	/// </summary>
	public class DamageShower : TimerCommand
	{
		private static DamageShower _instance;

		[SerializeField] private GameObject _panel;
		[SerializeField] private TextMeshProUGUI _name;
		[SerializeField] private TextMeshProUGUI _damage;
		[SerializeField] private Image _health;
		[SerializeField] private Color _aggressiveColor = Color.red;
		[SerializeField] private Color _defaultColor = Color.white;
		[SerializeField] private float _showTime = 2f;

		public static void Notify(string name, float health, float maxHealth, float damage, EnemyType type)
		{
			if (_instance == null)
			{
				return;
			}

			_instance._name.text = name;
			_instance._name.color = type == EnemyType.Aggressive ? _instance._aggressiveColor : _instance._defaultColor;
			_instance._health.fillAmount = health / maxHealth;
			_instance._damage.text = "-" + Mathf.RoundToInt(damage);
			_instance.Execute();
		}

		private void Awake()
		{
			_instance = this;
			Init(_showTime);
			_panel.SetActive(false);
		}

		private void OnDestroy()
		{
			if (_instance == this)
			{
				_instance = null;
			}
		}

		public override void Execute()
		{
			base.Execute();
			_panel.SetActive(true);
		}

		public override void Undo()
		{
			base.Undo();
			_panel.SetActive(false);
		}
	}
}
