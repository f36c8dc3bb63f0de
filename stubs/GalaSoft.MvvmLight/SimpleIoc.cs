// Stand-in for MvvmLight's SimpleIoc: registered classes are made once, on first request, with the
// registered instances as constructor arguments; it is the locator that CommonServiceLocator is given.
using System;
using System.Collections.Generic;
using System.Linq;
using CommonServiceLocator;

namespace GalaSoft.MvvmLight.Ioc
{
    public class SimpleIoc : ServiceLocatorImplBase
    {
        private static readonly SimpleIoc _default = new SimpleIoc();
        private readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();
        private readonly HashSet<Type> _registered = new HashSet<Type>();

        public static SimpleIoc Default
        {
            get { return _default; }
        }

        public void Register<TClass>() where TClass : class
        {
            lock (_instances)
            {
                _registered.Add(typeof(TClass));
            }
        }

        protected override object DoGetInstance(Type serviceType, string key)
        {
            lock (_instances)
            {
                if (_instances.TryGetValue(serviceType, out var instance))
                {
                    return instance;
                }
                if (!_registered.Contains(serviceType))
                {
                    throw new ActivationException("Type not registered: " + serviceType.FullName);
                }
                var constructor = serviceType.GetConstructors().OrderBy(c => c.GetParameters().Length).First();
                var arguments = constructor.GetParameters().Select(p => DoGetInstance(p.ParameterType, null)).ToArray();
                instance = constructor.Invoke(arguments);
                _instances[serviceType] = instance;
                return instance;
            }
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            return new[] { DoGetInstance(serviceType, null) };
        }
    }
}
