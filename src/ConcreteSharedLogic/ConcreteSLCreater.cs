/*
 * Builds SharedLogicCore instances from every concrete class in the executing assembly that
 * implements ISharedModule, together with hash maps computed from those types. It can also
 * generate source text for each module. The type list and the maps are computed on first access
 * and kept in static fields. The map computation reads the type list, so the types are cached
 * first. Saved state, when given, is deserialized into an int-keyed dictionary of byte arrays
 * before it reaches the core.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SharedLogic;
using SharedLogic.CodeGenerator;
using SharedLogic.Core;

namespace ConcreteSharedLogic
{
    public class ConcreteSLCreater
    {
        /// <summary>
        /// Cache behind ConcretHashMaps; it stays null until the first access.
        /// </summary>
        static SharedLogicHashMaps _hashMaps;
        static Type[] _types;

        public static SharedLogicCore CreateNewSharedLogic(byte[] serializedsate = null)
        {
            // A null argument starts the core with null state and skips deserialization.
            return new SharedLogicCore(ConcreteLogicTypes, ConcretHashMaps,
                serializedsate == null ? null : Serializer.Deserialize<ConcurrentDictionary<int, byte[]>>(serializedsate));
        }

        public static bool CheckIsCorrect(byte[] serializedsate)
        {
            try
            {
                // Only whether deserialization throws matters; the result is discarded, and any
                // exception gives false.
                Serializer.Deserialize<ConcurrentDictionary<int, byte[]>>(serializedsate);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static SharedLogicHashMaps ConcretHashMaps => _hashMaps ?? (_hashMaps = GetConcretHashMaps());
        public static Type[] ConcreteLogicTypes => _types ?? (_types = GetConcreteLogicTypes());

        //for application and shared logic gen
        public static SharedLogicHashMaps GetConcretHashMaps()
        {
            return SharedLogicCore.CalcMaps(ConcreteLogicTypes);
        }

        static Type[] GetConcreteLogicTypes()
        {
            // Abstract classes and interfaces are excluded. GetInterfaces also reports interfaces
            // inherited from base classes, so indirect implementers count too.
            return Assembly.GetExecutingAssembly().GetTypes().Where(t => t.IsClass && !t.IsAbstract &&
                                                                         t.GetInterfaces().Contains(typeof(ISharedModule))).ToArray();
        }

        public Dictionary<string, string> GenerateCodeForSharedCommands()
        {
            var hashMaps = ConcretHashMaps;
            var generatedFiles = new Dictionary<string, string>();
            foreach (var pair in hashMaps.TypeToMethodCode)
            {
                var methodIds = new Dictionary<int, MethodInfo>();
                for (var i = 0; i < pair.Value.Length; i++)
                {
                    var methodCode = pair.Value[i];
                    // Add throws if a type lists the same method code twice. The indexer throws if
                    // a code has no MethodInfo.
                    methodIds.Add(methodCode, hashMaps.MethodCodeToMethdoInfo[methodCode]);
                }
                // Files are keyed by the short type name, so two module types with equal names
                // would make Add throw.
                generatedFiles.Add(pair.Key.Name, CodeGenerator.GenerateClassForSharedLogicModule(pair.Key.Name, methodIds));
            }
            return generatedFiles;
        }
    }
}
