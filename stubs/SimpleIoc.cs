// Stand-in for MVVM Light's Ioc.SimpleIoc: only what VoxelBox calls.
using System;
using System.Collections.Generic;
using CommonServiceLocator;

namespace GalaSoft.MvvmLight.Ioc
{
    public class SimpleIoc : ServiceLocatorImplBase
    {
        private static readonly SimpleIoc _default = new SimpleIoc();
        private readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();

        public static SimpleIoc Default
        {
            get { return _default; }
        }

        public void Register<TClass>() where TClass : class
        {
            if (!_instances.ContainsKey(typeof(TClass)))
            {
                _instances.Add(typeof(TClass), null);
            }
        }

        // One instance of each registered type, made on its first request.
        protected override object DoGetInstance(Type serviceType, string key)
        {
            object instance = _instances[serviceType];
            if (instance == null)
            {
                // Needs a public parameterless constructor here, unlike MVVM Light's SimpleIoc,
                // which resolves constructor parameters from registered types.
                instance = Activator.CreateInstance(serviceType);
                _instances[serviceType] = instance;
            }
            return instance;
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            return new[] { DoGetInstance(serviceType, null) };
        }
    }
}
