using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SharedLogic.ConcreteSharedLogic.src.Modules;
using SharedLogic.Core.Exceptions;
using SharedLogic.Extensions;

namespace SharedLogic.Core
{
    /// <summary>
    /// Holds one instance of every module. Each module's state is kept serialised under the hash of
    /// its type; UpdateSerializedState refreshes those bytes from the live states.
    /// </summary>
    public class SharedLogicCore
    {
        private readonly Dictionary<Type, ISharedModule> _modules = new Dictionary<Type, ISharedModule>();
        private readonly HashSet<Type> _initialized = new HashSet<Type>();
        private readonly SharedLogicHashMaps _hashMaps;

        public SharedLogicCore(Type[] moduleTypes, SharedLogicHashMaps hashMaps, ConcurrentDictionary<int, byte[]> savedStates)
        {
            _hashMaps = hashMaps;
            EventManager = new EventManager();
            SerializedState = savedStates ?? new ConcurrentDictionary<int, byte[]>();

            foreach (var type in moduleTypes)
            {
                _modules[type] = (ISharedModule) Activator.CreateInstance(type,
                    BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new object[] {this}, null);
            }

            // A save from an older version is migrated before any other module reads its state.
            Get<SavesMigrationModule>().Migrate(SerializedState);

            foreach (var type in moduleTypes)
            {
                InitModule(type);
            }
        }

        public ushort CurrentVersion => 5;

        public EventManager EventManager { get; private set; }

        public ConcurrentDictionary<int, byte[]> SerializedState { get; private set; }

        public T Get<T>()
        {
            if (_modules.TryGetValue(typeof(T), out var module))
            {
                InitModule(typeof(T));
                return (T) module;
            }
            throw new ModuleNotFoundException(typeof(T));
        }

        /// <summary>
        /// Sets a module's state and runs its AfterSetState once. A module reached through Get while
        /// another is being set up is set up first, so a module may use another's state there.
        /// </summary>
        private void InitModule(Type type)
        {
            if (!_initialized.Add(type))
            {
                return;
            }
            var module = _modules[type];
            if (SerializedState.TryGetValue(_hashMaps.TypeToHashMap[type], out var state))
            {
                module.SetSerializedState(state);
            }
            else
            {
                module.MakeDefaultState();
            }
            module.OnStateSet();
        }

        public void UpdateSerializedState()
        {
            foreach (var pair in _modules)
            {
                SerializedState[_hashMaps.TypeToHashMap[pair.Key]] = pair.Value.GetSerializedState();
            }
        }

        public static SharedLogicHashMaps CalcMaps(Type[] moduleTypes)
        {
            var maps = new SharedLogicHashMaps();
            foreach (var type in moduleTypes)
            {
                maps.TypeToHashMap[type] = type.FullName.ComputeHash();
                var commands = type.GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(m => m.GetCustomAttribute<SharedLogicCommandAttribute>() != null);
                var codes = new List<int>();
                foreach (var method in commands)
                {
                    var signature = type.FullName + "." + method.Name + "(" +
                                    string.Join(",", method.GetParameters().Select(p => p.ParameterType.FullName)) + ")";
                    var code = signature.ComputeHash();
                    maps.MethodCodeToMethdoInfo.Add(code, method);
                    codes.Add(code);
                }
                maps.TypeToMethodCode[type] = codes.ToArray();
            }
            return maps;
        }
    }
}
