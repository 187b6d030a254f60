/*
 * CompareByType puts value on the left of the operator and counter on the right, so More means
 * value > counter. None, and any number outside the enum, returns false, so an unset comparison
 * never passes.
 */
namespace SharedLogic.ConcreteSharedLogic.src.Modules
{
    /// <summary>
    /// How a config compares a counted value with its number; configs name the comparison by
    /// string.
    /// </summary>
    public static class ConfigUtils
    {
        public enum CompareType
        {
            None,
            Equal,
            NotEqual,
            More,
            Less,
            MoreOrEqual,
            LessOrEqual
        }

        /// <summary>
        /// Example: MoreOrEqual with value 5 and counter 3 gives 5 &gt;= 3, true; Less with the
        /// same numbers gives false.
        /// </summary>
        public static bool CompareByType(CompareType compareType, int value, int counter)
        {
            switch (compareType)
            {
                case CompareType.Equal:
                    return value == counter;
                case CompareType.NotEqual:
                    return value != counter;
                case CompareType.More:
                    return value > counter;
                case CompareType.Less:
                    return value < counter;
                case CompareType.MoreOrEqual:
                    return value >= counter;
                case CompareType.LessOrEqual:
                    return value <= counter;
                default:
                    return false;
            }
        }
    }
}
