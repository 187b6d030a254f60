/*
 * Holds the MessagePack-serialized shapes of mail entries and the mail state, and defines the
 * empty event pushed when the mail state changes. The integer Key attributes set each field's
 * place in serialized data, so saved data depends on them staying the same.
 */
using System.Collections.Generic;
using MessagePack;
using SharedLogic;
using SharedLogic.ConcreteSharedLogic.src.Items;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Core;
using SharedLogic.SharedLogic.src.Core;

namespace ConcreteSharedLogic.Modules
{
    [MessagePackObject]
    public class MailObject
    {
        [Key(0)] public string ItemId;

        [Key(1)] public SafeInt Count;

        /// <summary>
        /// Millisecond timestamp, while lifeTime is in seconds, with -1 meaning the entry is from
        /// the shop.
        /// </summary>
        [Key(2)] public long StartTime;

        [Key(3)] public long lifeTime;

        [Key(4)] public bool IsFromShop;

        [Key(5)] public bool IsLootBox;
    }

    [MessagePackObject]
    public class MailStorageObject
    {
        [Key(0)] public List<MailObject> MailObjects;
    }

    public class MailStorageUpdatedEvent
    {
    }
}
