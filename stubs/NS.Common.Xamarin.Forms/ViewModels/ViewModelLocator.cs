// Stand-in for the maker's MVVM framework (NS.Common.Xamarin.Forms, not served): wires a page to its view model.
using System;
using NS.Common.Xamarin.Forms.Core;
using global::Xamarin.Forms;

namespace NS.Common.Xamarin.Forms.ViewModels
{
    /// <summary>
    /// Pages and view models are paired by name: X.Views[.Sub].NamePage goes with
    /// X.ViewModels[.Sub].NameViewModel in the same assembly.
    /// </summary>
    public static class ViewModelLocator
    {
        public static readonly BindableProperty AutoWireViewModelProperty =
            BindableProperty.CreateAttached("AutoWireViewModel", typeof(bool), typeof(ViewModelLocator), false,
                propertyChanged: OnAutoWireViewModelChanged);

        public static bool GetAutoWireViewModel(BindableObject bindable) => (bool)bindable.GetValue(AutoWireViewModelProperty);

        public static void SetAutoWireViewModel(BindableObject bindable, bool value) => bindable.SetValue(AutoWireViewModelProperty, value);

        public static Type GetPageType(Type viewModelType) => Rename(viewModelType, ".ViewModels.", ".Views.", "ViewModel", "Page");

        public static Type GetViewModelType(Type pageType) => Rename(pageType, ".Views.", ".ViewModels.", "Page", "ViewModel");

        private static Type Rename(Type type, string folder, string newFolder, string suffix, string newSuffix)
        {
            string name = type.FullName;
            int at = name.IndexOf(folder, StringComparison.Ordinal);
            if (at < 0 || !name.EndsWith(suffix, StringComparison.Ordinal)) return null;
            name = name.Substring(0, at) + newFolder + name.Substring(at + folder.Length);
            return type.Assembly.GetType(name.Substring(0, name.Length - suffix.Length) + newSuffix);
        }

        private static void OnAutoWireViewModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            Type viewModelType = (bool)newValue ? GetViewModelType(bindable.GetType()) : null;
            object viewModel = viewModelType == null ? null : MvvmApplication.Resolve(viewModelType);
            if (viewModel != null) bindable.BindingContext = viewModel;
        }
    }
}
