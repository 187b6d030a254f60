/*
 * An exception whose message ends with the full name of the requested module type.
 */
using System;

namespace SharedLogic.Core.Exceptions
{
    public class ModuleNotFoundException : Exception
    {
        public ModuleNotFoundException(Type moduleType) : base("shared logic has no module " + moduleType.FullName)
        {
        }
    }
}
