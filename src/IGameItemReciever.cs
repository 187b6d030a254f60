using ConcreteSharedLogic.src.Items;

/// <summary>
/// A UI slot that shows a game item and can take one dragged onto it from another slot.
/// </summary>
public interface IGameItemReciever
{
    GameItem Item { get; }

    bool CanRecieve(IGameItemReciever sender);

    void RecieveGameItem(IGameItemReciever sender);

    void SetSelected(bool value);

    GameItem GetCurrentItem();

    void HideForDrag(bool val);
}

public delegate void OneClick(IGameItemReciever sender, GameItem item);

public delegate void OneClickPointerUp(IGameItemReciever sender, GameItem item);

public delegate void DoubleClick(IGameItemReciever sender, GameItem item);

public delegate void DragStarted(IGameItemReciever sender, GameItem item);

public delegate void ScrollUsingEvent(IGameItemReciever sender, GameItem item);

public delegate void DragEnded(IGameItemReciever sender);

public delegate void DragEndedNotHitted(IGameItemReciever sender);

public delegate void DragEndHitted(GameItem item, IGameItemReciever sender, IGameItemReciever reciever);
