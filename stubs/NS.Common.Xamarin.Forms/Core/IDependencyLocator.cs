// Stand-in for the maker's MVVM framework (NS.Common.Xamarin.Forms, not served): the app's service locator.
using System;

namespace NS.Common.Xamarin.Forms.Core
{
    public interface IDependencyLocator
    {
        void RegisterDependencies();

        T Resolve<T>();

        object Resolve(Type dependencyType);
    }
}
