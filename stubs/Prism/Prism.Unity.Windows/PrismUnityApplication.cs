// Stands in for Prism for Windows (Prism.Unity.Windows.PrismUnityApplication), which is not served.
using System;
using Prism.Windows;
using Unity;

namespace Prism.Unity.Windows
{
    /// <summary>A PrismApplication that makes its objects through a Unity container.</summary>
    public abstract class PrismUnityApplication : PrismApplication
    {
        protected PrismUnityApplication()
        {
            Container = new UnityContainer();
        }

        public IUnityContainer Container { get; }

        protected override object Resolve(Type type)
        {
            return Container.Resolve(type);
        }
    }
}
