/*
 * Registry of services keyed by a generic type argument. The static Current locator and each
 * scoped locator keep separate dictionaries. Scopes are keyed only by the static type of the scope
 * object, and the object itself is never stored or used. Init must run before anything reads
 * Current.
 */
using System;
using System.Collections.Generic;

namespace Amulet {
    /// <summary>
    /// One service per type. Current and each scope are separate instances, so scoped services are
    /// not visible through Current.
    /// </summary>
    public class ServiceLocator {
        public static ServiceLocator Current { get; private set; }

        private readonly Dictionary<Type, object> _services = new();
        /// <summary>
        /// Because this table is static, two scope objects of the same type resolve to one shared
        /// scope.
        /// </summary>
        private static readonly Dictionary<Type, ServiceLocator> _scopedLocators = new();

        private static bool _isInited;

        /// <summary>
        /// Current stays null until Init runs; a second call only logs and keeps the first instance.
        /// </summary>
        public static void Init() {
            if (_isInited) {
                Logger.LogError("[Amulet] ServiceLocator.Init: Already inited!");
                return;
            }

            Current = new ServiceLocator();
            _isInited = true;
        }
        
        /// <summary>
        /// Clears the scope's services and then drops the scope itself. An unknown scope throws,
        /// whereas AddScope only logs on a duplicate.
        /// </summary>
        public static void UnregisterScope<T>(T scopeObject) {
            var scopeType = typeof(T);
            if (_scopedLocators.TryGetValue(scopeType, out var scopedServiceLocator)) {
                scopedServiceLocator.UnregisterAll();
                _scopedLocators.Remove(scopeType);
            }
            else {
                throw new ArgumentException($"[Amulet] ServiceLocator.Dispose: Scope of type {scopeType.FullName} not registered");
            }
        }

        public static void AddScope<T>(T scopeObject) {
            var scopeType = typeof(T);
            // On a duplicate the existing scope and its services are kept.
            if (!_scopedLocators.TryAdd(scopeType, new ServiceLocator())) {
                Logger.LogError($"[Amulet] ServiceLocator.AddScope: Scope of type {scopeType.FullName} already registered");
            }
        }

        public static ServiceLocator Scope<T>(T scopeObject) {
            var scopeType = typeof(T);
            if (_scopedLocators.TryGetValue(scopeType, out var scopedServiceLocator)) {
                return scopedServiceLocator;
            }
            
            throw new ArgumentException($"[Amulet] ServiceLocator.GetScope: Scope of type {scopeType.FullName} not registered");
        }
        
        /// <summary>
        /// Performs the same lookup as the overload above, for callers with no scope object at
        /// hand.
        /// </summary>
        public static ServiceLocator Scope<T>() {
            var scopeType = typeof(T);
            if (_scopedLocators.TryGetValue(scopeType, out var scopedServiceLocator)) {
                return scopedServiceLocator;
            }
            
            throw new ArgumentException($"[Amulet] ServiceLocator.GetScope: Scope of type {scopeType.FullName} not registered");
        }

        public T Get<T>() where T : class {
            var serviceType = typeof(T);
            if (_services.TryGetValue(serviceType, out var service)) {
                // Returns null if null itself was registered under T.
                return service as T;
            }
            
            throw new ArgumentException($"[Amulet] ServiceLocator.Get: Service of type {serviceType.FullName} not registered");
        }
        
        /// <summary>
        /// The key is the compile-time T, so a service registered through a concrete-typed variable
        /// cannot be found by Get of its interface.
        /// </summary>
        public void Register<T>(T service) {
            var serviceType = typeof(T);
            // The first registration wins, and later ones are only logged.
            if (!_services.TryAdd(serviceType, service)) {
                Logger.LogError($"[Amulet] ServiceLocator.Register: Service of type {serviceType.FullName} already registered");
            }
        }

        /// <summary>
        /// Only T matters: whatever is stored under T is removed, and a type that is not registered
        /// is ignored.
        /// </summary>
        public void Unregister<T>(T service) {
            var serviceType = typeof(T);
            _services.Remove(serviceType);
        }
        
        public void UnregisterAll() {
            _services.Clear();
        }
    }
}
