namespace UI
{
    /// <summary>
    /// Shows the notifications of one NotifType; Show returns false when it cannot show now, so
    /// the manager keeps the notification and tries again.
    /// </summary>
    public interface INotifController
    {
        NotifType NotifType { get; }
        bool ShowsAny { get; }
        bool Show(NotifSettings settings);
        void CancelAll();
    }
}
