// Stand-in for the JM.LinqFaster library (not its code): hands on to System.Linq.
using System;
using System.Collections.Generic;
using System.Linq;

namespace JM.LinqFaster
{
    public static class LinqFaster
    {
        public static T FirstF<T>(this List<T> source, Func<T, bool> predicate)
        {
            return source.First(predicate);
        }
    }
}
