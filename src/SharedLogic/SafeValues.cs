/*
 * Four MessagePack classes, each wrapping one value of its type under key 0, with Value read and
 * written directly and no extra logic.
 */
using MessagePack;

namespace SharedLogic
{
    [MessagePackObject]
    public class SafeByte
    {
        [Key(0)]
        public byte Value { get; set; }
    }

    [MessagePackObject]
    public class SafeInt
    {
        [Key(0)]
        public int Value { get; set; }
    }

    [MessagePackObject]
    public class SafeLong
    {
        [Key(0)]
        public long Value { get; set; }
    }

    [MessagePackObject]
    public class SafeFloat
    {
        [Key(0)]
        public float Value { get; set; }
    }
}
