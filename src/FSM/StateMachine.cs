using System.Collections.Generic;

namespace FSM
{
    /// <summary>
    /// Runs its current state each Update; a change exits it and enters the state of the new id,
    /// or none when no state has that id.
    /// </summary>
    public class StateMachine<TEntity, TStateId>
    {
        private readonly TEntity _entity;
        private readonly Dictionary<TStateId, FSMState<TEntity, TStateId>> _states = new Dictionary<TStateId, FSMState<TEntity, TStateId>>();
        private FSMState<TEntity, TStateId> _current;

        public StateMachine(TEntity entity)
        {
            _entity = entity;
        }

        public void AddState(FSMState<TEntity, TStateId> state)
        {
            state._entity = _entity;
            _states[state.StateID] = state;
        }

        public void ChangeState(TStateId stateId)
        {
            _current?.Exit();
            _states.TryGetValue(stateId, out _current);
            _current?.Enter();
        }

        public void Update()
        {
            _current?.Execute();
        }
    }
}
