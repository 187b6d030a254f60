using System;

namespace SharedLogic.Core
{
    /// <summary>
    /// Marks a module method as a command that changes the shared state.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class SharedLogicCommandAttribute : Attribute
    {
    }
}
