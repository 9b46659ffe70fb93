/*
 * Defers resolving T from the Unity container until Resolve is called, so every call asks the
 * container again.
 */
using DravoNia.Foundation;
using Unity;

namespace QuataTix.Services
{
    public class UnityResolver<T> : IResolver<T>
    {
        private readonly IUnityContainer _container;

        public UnityResolver(IUnityContainer container)
        {
            _container = container;
        }

        public T Resolve()
        {
            return _container.Resolve<T>();
        }
    }
}
