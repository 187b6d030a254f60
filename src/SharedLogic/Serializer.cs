/*
 * Passes values straight to MessagePackSerializer with its default options; ModuleBase stores and
 * restores module states through it.
 */
using MessagePack;

namespace SharedLogic
{
    public static class Serializer
    {
        public static byte[] Serialize<T>(T value)
        {
            return MessagePackSerializer.Serialize(value);
        }

        public static T Deserialize<T>(byte[] bytes)
        {
            return MessagePackSerializer.Deserialize<T>(bytes);
        }
    }
}
