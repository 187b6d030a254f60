using System;

namespace ExportLib
{
    /// <summary>
    /// The sheet a definition class is exported from.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class GooglePageRefAttribute : Attribute
    {
        public GooglePageRefAttribute(string pageName)
        {
            PageName = pageName;
        }

        public string PageName { get; private set; }
    }

    /// <summary>
    /// An empty cell is exported as a new instance of the field's type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class NewIfEmptyAttribute : Attribute
    {
    }

    /// <summary>
    /// An empty cell is exported as this value.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class DefaultIfEmptyAttribute : Attribute
    {
        public DefaultIfEmptyAttribute(object value)
        {
            Value = value;
        }

        public object Value { get; private set; }
    }

    /// <summary>
    /// The exported value must lie between Min and Max.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
            Min = min;
            Max = max;
        }

        public float Min { get; private set; }
        public float Max { get; private set; }
    }
}
