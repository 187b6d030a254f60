/*
 * Holds three public lookup tables, created empty: type to number, type to number array, and
 * number to MethodInfo.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace SharedLogic
{
    public class SharedLogicHashMaps
    {
        public IDictionary<Type, int> TypeToHashMap = new Dictionary<Type, int>();
        public IDictionary<Type, int[]> TypeToMethodCode = new Dictionary<Type, int[]>();
        public IDictionary<int, MethodInfo> MethodCodeToMethdoInfo = new Dictionary<int, MethodInfo>();
    }
}
