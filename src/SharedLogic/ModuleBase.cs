/*
 * Base for modules that hold one state object. The explicitly implemented ISharedModule members
 * either deserialize a state or have the subclass build a default one, then forward to the
 * protected hooks. BeforeSerialize runs just before every serialization, letting a subclass update
 * State first.
 */
using SharedLogic.Core;

namespace SharedLogic
{
    public abstract class ModuleBase<TState> : ISharedModule
    {
        protected ModuleBase(SharedLogicCore sharedLogic)
        {
            SharedLogic = sharedLogic;
        }

        protected SharedLogicCore SharedLogic { get; private set; }

        protected TState State { get; set; }

        /// <summary>
        /// If not overridden, State stays at its default, which is null for a class state.
        /// </summary>
        protected virtual void MakeDefaultStateProtected()
        {
        }

        protected virtual void AfterSetState()
        {
        }

        protected virtual void BeforeSerialize()
        {
        }

        void ISharedModule.SetSerializedState(byte[] state)
        {
            State = Serializer.Deserialize<TState>(state);
        }

        void ISharedModule.MakeDefaultState()
        {
            MakeDefaultStateProtected();
        }

        void ISharedModule.OnStateSet()
        {
            AfterSetState();
        }

        byte[] ISharedModule.GetSerializedState()
        {
            BeforeSerialize();
            return Serializer.Serialize(State);
        }
    }
}
