/*
 * Global FIFO of pending notifications, shared by the code that adds them and
 * NotificationsManager. Get throws when the queue is empty, so callers check Queue.Count first.
 */
using System.Collections.Generic;
using ConcreteSharedLogic.Modules;
using DarkTonic.MasterAudio;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SimpleUI;

namespace UI
{
    public static class Notifications
    {
        public static Queue<NotifSettings> Queue = new Queue<NotifSettings>();

        public static void Add(NotifSettings log)
        {
            Queue.Enqueue(log);
        }

        public static NotifSettings Get()
        {
            return Queue.Dequeue();
        }
    }
}
