/*
 * Runs a frame-by-frame countdown on its own GameObject. Get creates the object, Construct copies
 * the settings from a CmdWaitData, and Execute starts a coroutine that adds Time.deltaTime each
 * frame until the execution time is reached. Each frame the coroutine checks the fail condition
 * and then calls OnExecute. On completion it calls OnComplete and can destroy the object. Pause
 * and Undo both stop the coroutine, but only Undo clears the elapsed time.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Core.Commands
{
	/// <summary>
	/// Construct reads these settings once, and only Get reads KeepAlive.
	/// </summary>
	public class CmdWaitData
	{
		public readonly float ExecutionTime;
		public readonly Action OnComplete;
		public readonly Action OnExecute;
		public readonly Action OnFail;
		public readonly Func<bool> FailCondition;
		public readonly bool KeepAlive;
		public readonly bool DestroyAfterComplete;

		public CmdWaitData(
			float executionTime,
			Action onComplete,
			Action onExecute = null,
			Action onFail = null,
			Func<bool> failCondition = null,
			bool keepAlive = false,
			bool destroyAfterComplete = true)
		{
			ExecutionTime = executionTime;
			OnComplete = onComplete;
			OnExecute = onExecute;
			OnFail = onFail;
			FailCondition = failCondition;
			KeepAlive = keepAlive;
			DestroyAfterComplete = destroyAfterComplete;
		}
	}

	public class CmdWait : MonoCommand
	{
		public enum CMDState
		{
			Inited,
			Running,
			Paused,
			Complete,
			Fail
		}

		public float EstimateInSeconds
		{
			get { return _executionTime - _executedTime; }
		}

		public float ExecutedTime
		{
			get { return _executedTime; }
		}

		public float Progress
		{
			get { return Mathf.Clamp01(_executedTime / _executionTime); }
		}

		public CMDState CurrentState { get; private set; }

		public void Construct(CmdWaitData data)
		{
			_data = data;
			OnComplete = _data.OnComplete;
			OnExecute = _data.OnExecute;
			OnFail = _data.OnFail;
			FailCondition = _data.FailCondition;
			_executionTime = _data.ExecutionTime;
			_destroyAfterComplete = _data.DestroyAfterComplete;
			_executedTime = 0;
			CurrentState = CMDState.Inited;
		}

		public override void Execute()
		{
			// A fresh or undone command starts from zero; a paused one resumes from its elapsed time.
			if (CurrentState != CMDState.Inited && CurrentState != CMDState.Paused) return;

			// Calls made in the Running, Complete or Fail state are ignored, so after a failure
			// only Undo lets Execute work again.
			StartCoroutine(WaitCoroutine());
		}

		private void Fail()
		{
			StopAllCoroutines();
			CurrentState = CMDState.Fail;
			if (OnFail != null)
			{
				OnFail();
			}
		}

		/// <summary>
		/// Elapsed time is kept, and Execute resumes from it.
		/// </summary>
		public void Pause()
		{
			StopAllCoroutines();
			CurrentState = CMDState.Paused;
		}

		public void SetExecutedTime(float time)
		{
			// This can move the wait forward, and any value at or above the execution time
			// completes on the next loop check.
			_executedTime = time;
		}

		private IEnumerator WaitCoroutine()
		{
			CurrentState = CMDState.Running;
			// With an execution time of 1 and 0.3 s frames, OnExecute runs four times (elapsed
			// 0.3, 0.6, 0.9, 1.2) and the next check completes, leaving EstimateInSeconds at -0.2.
			while (_executedTime < _executionTime)
			{
				if (FailCondition != null)
				{
					if (FailCondition())
					{
						Fail();
						yield break;
					}
				}

				if (OnExecute != null)
				{
					OnExecute();
				}

				SetExecutedTime(_executedTime + Time.deltaTime);
				yield return null;
			}

			CurrentState = CMDState.Complete;
			if (OnComplete != null)
			{
				OnComplete();
			}

			if (_destroyAfterComplete)
			{
				Destroy(gameObject);
			}
		}

		public override void Undo()
		{
			// Returns to Inited with zero elapsed time and calls no callback, so the next Execute
			// starts over.
			StopAllCoroutines();
			CurrentState = CMDState.Inited;
			_executedTime = 0;
		}

		#region StaticConstructor

		public static CmdWait Get(CmdWaitData data)
		{
			var cmdGameObject = new GameObject("cmdWait_exectionTime:" + data.ExecutionTime);
			var result = cmdGameObject.AddComponent<CmdWait>();
			result.Construct(data);
			// Keeps the command object across scene loads.
			if (data.KeepAlive)
				DontDestroyOnLoad(cmdGameObject);

			return result;
		}

		#endregion

		private CmdWaitData _data;
		private Action OnComplete;
		private Action OnExecute;
		private Action OnFail;
		private Func<bool> FailCondition;
		private float _executionTime;
		private float _executedTime;
		private bool _destroyAfterComplete;
	}
}
