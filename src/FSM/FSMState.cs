namespace FSM
{
    /// <summary>
    /// One state of a StateMachine, acting on the machine's entity.
    /// </summary>
    public abstract class FSMState<TEntity, TStateId>
    {
        protected internal TEntity _entity;

        public abstract TStateId StateID { get; }

        public abstract void Enter();

        public abstract void Execute();

        public abstract void Exit();
    }
}
