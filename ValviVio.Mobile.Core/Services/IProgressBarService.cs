/*
 * Publishes a progress bar value while also serving as a progression watcher, notifying property
 * changes.
 */
using System.ComponentModel;
using ValviVio.Mobile.Services.Services;

namespace ValviVio.Mobile.Core.Services
{
    public interface IProgressBarService : INotifyPropertyChanged, IProgressionWatcher
    {
        double ProgressBarValue { get; }
    }
}
