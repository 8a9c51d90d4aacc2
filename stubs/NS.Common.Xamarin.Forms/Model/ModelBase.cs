// Stand-in for the maker's MVVM framework (NS.Common.Xamarin.Forms, not served): base of the models.
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace NS.Common.Xamarin.Forms.Model
{
    public abstract class ModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
