// Stand-in for UnityEngine.Debug (not Unity's code): log lines to the console, with a prefix for warnings and errors.
using System;

namespace UnityEngine;

public static class Debug
{
    private static void Write(string prefix, object message) => Console.Out.WriteLine(prefix + (message == null ? "Null" : message.ToString()));

    public static void Log(object message) => Write("", message);

    /// <summary>
    /// The context is ignored here. In Unity it links the message to that object in the editor's
    /// console.
    /// </summary>
    public static void Log(object message, Object context) => Write("", message);

    public static void LogWarning(object message) => Write("[warning] ", message);

    public static void LogWarning(object message, Object context) => Write("[warning] ", message);

    public static void LogError(object message) => Write("[error] ", message);

    public static void LogError(object message, Object context) => Write("[error] ", message);

    public static void LogException(Exception exception) => Write("[error] ", exception);

    public static void LogException(Exception exception, Object context) => Write("[error] ", exception);

    public static void Assert(bool condition)
    {
        if (!condition)
        {
            Write("[error] ", "Assertion failed");
        }
    }

    public static void Assert(bool condition, object message)
    {
        if (!condition)
        {
            Write("[error] ", message);
        }
    }
}
