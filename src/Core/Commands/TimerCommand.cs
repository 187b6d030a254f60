/*
 * Component command that undoes itself after a set time. Execute resets and starts the timer, and
 * Update adds frame time until the timer reaches the limit set by Init.
 */
using UnityEngine;

namespace Core.Commands
{
	public abstract class TimerCommand : MonoCommand
	{
		protected void Init(float executeTime)
		{
			_executeTime = executeTime;
		}

		protected void TimerUpdate()
		{
			if (_inExecution)
			{
				_timer += Time.deltaTime;
				if (_timer >= _executeTime)
				{
					// Undo clears the execution flag, so it fires once. With Init(2), that is the
					// first frame the timer reaches 2.
					Undo();
				}
			}
		}

		protected void SetExecutionState(bool inExecution)
		{
			_inExecution = inExecution;
		}

		private void Update()
		{
			TimerUpdate();
		}

		protected void ResetTimer()
		{
			_timer = 0f;
		}

		public override void Execute()
		{
			SetExecutionState(true);
			ResetTimer();
		}

		public override void Undo()
		{
			SetExecutionState(false);
		}

		public void UpdateEnableState(bool isEnabled)
		{
			enabled = isEnabled;
		}

		protected float _executeTime;
		protected float _timer;
		protected bool _inExecution;
	}
}
