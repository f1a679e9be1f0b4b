using System;
using UnityEngine;

public class StateMachine<T> where T : struct
{
	public delegate void StateChangedFunction(T previousState, T newState);

	public class State
	{
		private T followUpState;

		public State(T id)
		{
			ID = id;
		}

		public T ID { get; private set; }

		public float StateDefaultDuration { get; set; }

		public StateFunction StateEnterFunction { get; set; }

		public StateFunction UpdateFunction { get; set; }

		public StateFunction TimeoutFunction { get; set; }

		public bool HasFollowUpState { get; private set; }

		public T FollowUpState
		{
			get { return followUpState; }
			set
			{
				followUpState = value;
				HasFollowUpState = true;
			}
		}
	}

	public StateChangedFunction OnStateChanged;

	private State[] states;
	private float timePassed;
	private float duration;
	private bool timedOut;

	public State CurrentState { get; private set; }

	public StateMachine()
	{
		Array ids = Enum.GetValues(typeof(T));
		states = new State[ids.Length];
		for (int i = 0; i < ids.Length; i++)
		{
			states[i] = new State((T)ids.GetValue(i));
		}
		CurrentState = states[0];
	}

	public State GetState(T id)
	{
		foreach (State state in states)
		{
			if (state.ID.Equals(id))
			{
				return state;
			}
		}
		return null;
	}

	public bool IsState(T id)
	{
		return CurrentState.ID.Equals(id);
	}

	// A duration of 0 takes the state's default duration; a state without any duration never times out.
	public void SetState(T id, float duration = 0f)
	{
		T previousState = CurrentState.ID;
		CurrentState = GetState(id);
		timePassed = 0f;
		this.duration = duration > 0f ? duration : CurrentState.StateDefaultDuration;
		timedOut = false;
		if (OnStateChanged != null)
		{
			OnStateChanged(previousState, id);
		}
		if (CurrentState.StateEnterFunction != null)
		{
			CurrentState.StateEnterFunction();
		}
	}

	public void Update()
	{
		State state = CurrentState;
		timePassed += Time.deltaTime;
		if (state.UpdateFunction != null)
		{
			state.UpdateFunction();
		}
		if (state != CurrentState || timedOut || duration <= 0f || timePassed < duration)
		{
			return;
		}
		timedOut = true;
		if (state.TimeoutFunction != null)
		{
			state.TimeoutFunction();
		}
		if (state == CurrentState && state.HasFollowUpState)
		{
			SetState(state.FollowUpState);
		}
	}

	public float GetTimePassed()
	{
		return timePassed;
	}

	public float GetTimePassedInPercent()
	{
		return duration > 0f ? Mathf.Clamp01(timePassed / duration) : 1f;
	}
}
