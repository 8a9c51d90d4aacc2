/*
 * Holds three hand-entered light readings for a calibration step, with separate off and on sets
 * chosen by the current mode. Each setter checks the text against the allowed integer range,
 * stores it in the set for the current mode and raises a change for AverageValue. Reading
 * AverageValue recomputes Average and, as a side effect, broadcasts whether the readings are
 * usable, which the owning calibration view model uses to enable Next. SetMode flips the mode and
 * re-raises all reading and average notifications, so bound views switch to the other set.
 */
using ValviVio.Mobile.Services.Services;
using NS.Common.Xamarin.Forms.ViewModels;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ValviVio.Mobile.Core.Services;
using ValviVio.Mobile.Services.Messages;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.ViewModels.LightsCalibrations.ManualCalibrations
{
    public class MeasurementsViewModel : ViewModelBase
    {
        /// <summary>
        /// Inclusive bounds that ValueOutOfBound checks for each reading.
        /// </summary>
        protected const int MinMeasure = 0;
        protected const int MaxMeasure = 327675;
        /// <summary>
        /// Built once in the constructor from localized text and the bounds.
        /// </summary>
        protected string _errorMessage;
        private readonly IMessagingService _messagingService;
        private readonly IIhmService _ihmService;
        /// <summary>
        /// Chooses which of the two three-value sets the Measure properties read and write.
        /// </summary>
        private bool _isOff;
        private string _measure1OffValue;
        private string _measure2OffValue;
        private string _measure3OffValue;
        private string _measure1OnValue;
        private string _measure2OnValue;
        private string _measure3OnValue;
        private string _subtitle;
        private string _imageSource;

        public MeasurementsViewModel(IMessagingService messagingService, IIhmService ihmService, string imageSource, string title, string subtitle, bool isOff)
        {
            _ihmService = ihmService;
            _messagingService = messagingService;
            SetMode(imageSource, title, subtitle, isOff);
            _errorMessage = $"{MultilingualResources.AppResources.ErrorIntBetween} {0} {MultilingualResources.AppResources.And} {MaxMeasure}";
        }

        public string Subtitle
        {
            get => _subtitle;
            set => SetProperty(ref _subtitle, value, null, nameof(Subtitle));
        }
        
        /// <summary>
        /// Rounded mean of the last valid readings. It is updated only when AverageValue is read
        /// with at least one reading, so it keeps its previous value when all fields are empty.
        /// </summary>
        public int Average { get; set; }

        public string ImageSource
        {
            get => _imageSource;
            set => SetProperty(ref _imageSource, value, null, nameof(ImageSource));
        }

        public string AverageValue
        {
            // First sends a false CPMeasureMessage, then averages every non-empty reading that
            // parses as a double. Math.Round sends halves to the even neighbour: readings 100 and
            // 101 give 100.5, stored as 100, while 101 and 102 give 101.5, stored as 102. A
            // nonzero average is reported as correct on CPMeasureLuxTaken and on the off or on
            // Next channel. An average of 0, as from readings 0, 0 and 1 (0.33 rounds to 0), is
            // reported as false. With no readings the Next channel gets false and the text is
            // empty.
            get
            {
                _messagingService.Send(new CPMeasureMessage {Value = false}, "CPMeasureLuxTaken");
                List<double> measures = new List<double>();
                if (!string.IsNullOrEmpty(Measure1Value) && double.TryParse(Measure1Value, out double measure1))
                {
                    measures.Add(measure1);
                }
                if (!string.IsNullOrEmpty(Measure2Value) && double.TryParse(Measure2Value, out double measure2))
                {
                    measures.Add(measure2);
                }
                if (!string.IsNullOrEmpty(Measure3Value) && double.TryParse(Measure3Value, out double measure3))
                {
                    measures.Add(measure3);
                }
                if (measures.Count > 0)
                {
                    Average = (int)System.Math.Round(measures.Average());
                    var areMeasureCorrect = Average != 0;
                    _messagingService.Send(new CPMeasureMessage() { Value = areMeasureCorrect }, "CPMeasureLuxTaken");
                    if (_isOff)
                    {
                        _messagingService.Send(new CalibrationNextMessage() { NextIsEnabled = areMeasureCorrect }, "CalibrationNextOffChanged");
                    }
                    else
                    {
                        _messagingService.Send(new CalibrationNextMessage() { NextIsEnabled = areMeasureCorrect }, "CalibrationNextOnChanged");
                    }
                    
                    return Average.ToString();
                }
                if (_isOff)
                {
                    _messagingService.Send(new CalibrationNextMessage() { NextIsEnabled = false }, "CalibrationNextOffChanged");
                }
                else
                {
                    _messagingService.Send(new CalibrationNextMessage() { NextIsEnabled = false }, "CalibrationNextOnChanged");
                }
                return string.Empty;
            }
        }

        public string Measure1Value
        {
            get => _isOff ? _measure1OffValue : _measure1OnValue;
            // Empty or null text passes the check and clears the reading. A rejected value is not
            // stored, and raising the change makes the bound entry reread the previous value.
            set
            {
                if (ValueOutOfBound(MinMeasure, MaxMeasure, value))
                {
                    _ihmService.ShowToastTop(_errorMessage, System.Drawing.Color.Red, System.Drawing.Color.White);
                    OnPropertyChanged(nameof(Measure1Value));
                    return;
                }
                if (_isOff)
                {
                    SetProperty(ref _measure1OffValue, value, null, nameof(Measure1Value));
                }
                else
                {
                    SetProperty(ref _measure1OnValue, value, null, nameof(Measure1Value));
                }
                // Notifying AverageValue makes the view reread it, which recomputes Average and
                // sends the Next-state messages.
                OnPropertyChanged(nameof(AverageValue));
            }
        }

        public string Measure2Value
        {
            get => _isOff ? _measure2OffValue : _measure2OnValue;
            // Same rules as Measure1Value, for the second reading of the current mode.
            set
            {
                if (ValueOutOfBound(MinMeasure, MaxMeasure, value))
                {
                    _ihmService.ShowToastTop(_errorMessage, System.Drawing.Color.Red, System.Drawing.Color.White);
                    OnPropertyChanged(nameof(Measure2Value));
                    return;
                }
                if (_isOff)
                {
                    SetProperty(ref _measure2OffValue, value, null, nameof(Measure2Value));
                }
                else
                {
                    SetProperty(ref _measure2OnValue, value, null, nameof(Measure2Value));
                }
                OnPropertyChanged(nameof(AverageValue));
            }
        }
        
        public string Measure3Value
        {
            get => _isOff ? _measure3OffValue : _measure3OnValue;
            // Same rules as Measure1Value, for the third reading of the current mode.
            set
            {
                if (ValueOutOfBound(MinMeasure, MaxMeasure, value))
                {
                    _ihmService.ShowToastTop(_errorMessage, System.Drawing.Color.Red, System.Drawing.Color.White);
                    OnPropertyChanged(nameof(Measure3Value));
                    return;
                }
                if (_isOff)
                {
                    SetProperty(ref _measure3OffValue, value, null, nameof(Measure3Value));
                }
                else
                {
                    SetProperty(ref _measure3OnValue, value, null, nameof(Measure3Value));
                }
                OnPropertyChanged(nameof(AverageValue));
            }
        }

        /// <summary>
        /// _isOff is set before the notifications, so views reread the readings and the average
        /// from the newly selected set. The readings of the other mode are kept, not cleared.
        /// </summary>
        public void SetMode(string imageSource, string title, string subtitle, bool isOff)
        {
            Title = title;
            Subtitle = subtitle;
            ImageSource = imageSource;
            _isOff = isOff;
            OnPropertyChanged(nameof(Measure1Value));
            OnPropertyChanged(nameof(Measure2Value));
            OnPropertyChanged(nameof(Measure3Value));
            OnPropertyChanged(nameof(AverageValue));
        }
        
        public override Task OnNavigatedTo(object navigationData)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Empty or null counts as in bounds, so a field can be cleared. Text that isn't an int,
        /// such as "12.5" or "abc", is out of bounds, as is any int outside [min, max], such as
        /// "-1" or "327676" with the bounds used here.
        /// </summary>
        public bool ValueOutOfBound(int min, int max, string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return false;
            }
            if (!int.TryParse(value, out int intValue))
            {
                return true;
            }
            return intValue < min || intValue > max;
        }

    }
}
