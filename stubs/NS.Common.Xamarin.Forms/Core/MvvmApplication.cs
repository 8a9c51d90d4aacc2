// Stand-in for the maker's MVVM framework (NS.Common.Xamarin.Forms, not served): the application that owns the locator.
using global::Xamarin.Forms;

namespace NS.Common.Xamarin.Forms.Core
{
    public class MvvmApplication : Application
    {
        /// <summary>
        /// Registers the dependencies at once, so pages built from here on (the constructor's own
        /// MainPage included) find their view models.
        /// </summary>
        public MvvmApplication(IDependencyLocator dependencyLocator)
        {
            DependencyLocator = dependencyLocator;
            dependencyLocator.RegisterDependencies();
        }

        public IDependencyLocator DependencyLocator { get; }

        internal static object Resolve(System.Type type) => (Current as MvvmApplication)?.DependencyLocator.Resolve(type);
    }
}
