// Stand-in for UnityEngine's inspector and component attributes (not Unity's code): markers the game's classes carry.
using System;

namespace UnityEngine;

[AttributeUsage(AttributeTargets.Field)]
public sealed class SerializeField : Attribute
{
}

[AttributeUsage(AttributeTargets.Field)]
public sealed class RangeAttribute : Attribute
{
    /// <summary>
    /// The limits are dropped here. Unity's RangeAttribute keeps them in public min and max fields.
    /// </summary>
    public RangeAttribute(float min, float max)
    {
    }
}

[AttributeUsage(AttributeTargets.Class)]
public sealed class ExecuteInEditMode : Attribute
{
}

[AttributeUsage(AttributeTargets.Method)]
public sealed class ContextMenu : Attribute
{
    public ContextMenu(string itemName)
    {
    }
}

[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
public sealed class RequireComponent : Attribute
{
    internal readonly Type[] types;

    public RequireComponent(Type requiredComponent) => types = new[] { requiredComponent };

    public RequireComponent(Type requiredComponent, Type requiredComponent2) => types = new[] { requiredComponent, requiredComponent2 };

    public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) => types = new[] { requiredComponent, requiredComponent2, requiredComponent3 };
}
