namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    /// <summary>
    /// An island object's interaction finished and its drop was handed out.
    /// </summary>
    public struct FinishInteractEvent
    {
        public FinishInteractEvent(string id)
        {
            Id = id;
        }

        public string Id { get; private set; }
    }
}
