// Stand-in for the maker's MVVM framework (NS.Common.Xamarin.Forms, not served): base of the view models.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace NS.Common.Xamarin.Forms.ViewModels
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        private bool _isBusy;
        private string _title;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        /// <summary>
        /// Called by the navigation service once the view model's page is shown, with the data the
        /// caller passed.
        /// </summary>
        public virtual Task OnNavigatedTo(object navigationData) => Task.CompletedTask;

        /// <summary>
        /// Called when the view model's page shows again after the page above it was closed.
        /// </summary>
        public virtual Task OnResumeAfterNavigationGoBack(object navigationData) => Task.CompletedTask;

        protected bool SetProperty<T>(ref T field, T value, Action onChanged = null, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
