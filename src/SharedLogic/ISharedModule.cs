namespace SharedLogic
{
    /// <summary>
    /// Marks a shared-logic module; ConcreteSLCreater picks up every concrete class that has it.
    /// </summary>
    public interface ISharedModule
    {
        void SetSerializedState(byte[] state);
        void MakeDefaultState();
        void OnStateSet();
        byte[] GetSerializedState();
    }
}
