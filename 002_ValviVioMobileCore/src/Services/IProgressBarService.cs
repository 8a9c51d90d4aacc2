using System.ComponentModel;

namespace ValviVio.Mobile.Core.Services
{
    /// <summary>
    /// ProgressBarValue is read-only; listeners learn of updates through PropertyChanged.
    /// </summary>
    public interface IProgressBarService : INotifyPropertyChanged
    {
        double ProgressBarValue { get; }
    }
}
