using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CustomInput
{
	/// <summary>
	/// An on-screen button read like an input button, by its object's name in AllButtons.
	/// </summary>
	public class CustomButton : MonoBehaviour, IPointerUpHandler
	{
		public static readonly Dictionary<string, CustomButton> AllButtons = new Dictionary<string, CustomButton>();

		private int _upFrame = -1;

		public bool GetButtonUp()
		{
			return _upFrame == Time.frameCount;
		}

		public void OnPointerUp(PointerEventData eventData)
		{
			_upFrame = Time.frameCount;
		}

		private void OnEnable()
		{
			AllButtons[name] = this;
		}

		private void OnDisable()
		{
			if (AllButtons.TryGetValue(name, out var button) && button == this)
			{
				AllButtons.Remove(name);
			}
		}
	}
}
