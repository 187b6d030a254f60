using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CustomInput
{
	/// <summary>
	/// One axis of an on-screen control, by name in AllAxis. A stick gives the finger's offset from
	/// where it went down until it lifts; a touch pad gives the finger's move in this frame. Both
	/// are in units of _range pixels.
	/// </summary>
	public class CustomAxis : MonoBehaviour, IDragHandler, IEndDragHandler
	{
		public static readonly Dictionary<string, CustomAxis> AllAxis = new Dictionary<string, CustomAxis>();

		[SerializeField] private string _axisName;
		[SerializeField] private bool _isVertical;
		[SerializeField] private bool _isStick;
		[SerializeField] private float _range = 100f;

		private float _value;
		private bool _released;

		public float GetAxisValue()
		{
			return _value;
		}

		public void OnDrag(PointerEventData eventData)
		{
			var move = _isStick ? eventData.position - eventData.pressPosition : eventData.delta;
			var value = (_isVertical ? move.y : move.x) / _range;
			_value = _isStick ? Mathf.Clamp(value, -1f, 1f) : _value + value;
			_released = false;
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			_released = true;
		}

		private void LateUpdate()
		{
			if (_released || !_isStick)
			{
				_value = 0f;
				_released = false;
			}
		}

		private void OnEnable()
		{
			AllAxis[_axisName] = this;
		}

		private void OnDisable()
		{
			if (AllAxis.TryGetValue(_axisName, out var axis) && axis == this)
			{
				AllAxis.Remove(_axisName);
			}
		}
	}
}
