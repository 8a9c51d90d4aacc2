/*
 * Shows a stored duration on three integer wheels and writes it back as one integer. Build chooses
 * a layout from the parameter's data type: one of the three Compute methods sets the unit captions
 * and wheel ranges and splits Parameter.Value into the wheel properties. After that, Build fills
 * the setter and getter lists and sets IntegerDigitLength to 3. Each wheel setter rebuilds
 * TimeValue. Submit reads the three wheels, recombines them with the unit factors of the same data
 * type, stores the total in Parameter.Value and closes. Setting Value instead spreads its decimal
 * digits over the wheels through the setter and getter lists.
 */
using ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration.ParameterConfiguration;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.Helper;
using ValviVio.Mobile.Services.Services;
using ValviVio.Mobile.Services.Services.EquipmentConfiguration;
using NS.Common.Xamarin.Forms.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration.ParameterConfiguration
{
    /// <summary>
    /// Edits a duration as three wheel columns and stores it as a single integer in the smallest
    /// unit of the type: seconds, minutes, or tenths of a second.
    /// </summary>
    public class TimePickerViewModel : DataTypeViewModel
    {
        #region Fields

        /// <summary>
        /// Source of the translated unit captions, read only by the three Compute methods.
        /// </summary>
        private readonly IResourceService _resourceService;
        /// <summary>
        /// Item lists for the first, second and third wheel, each holding consecutive integers from
        /// 0; they stay null until a Compute method assigns them.
        /// </summary>
        private int[] _numbers;
        private int[] _numbers2;
        private int[] _numbers3;
        /// <summary>
        /// Backs Value, whose whole-part digits UpdateValue copies into the wheels; neither Build
        /// nor Submit reads it.
        /// </summary>
        private decimal _value;
        /// <summary>
        /// Selected positions of the three wheels, in the units named by FirstType, SecondType and
        /// ThirdType; wheel 0 holds the largest unit.
        /// </summary>
        private int _integerDigit0;
        private int _integerDigit1;
        private int _integerDigit2;
        /// <summary>
        /// Number of wheels UpdateValue walks; it stays 0 until Build sets it, so a Value change
        /// before then updates no wheel.
        /// </summary>
        private int _integerDigitLength;
        /// <summary>
        /// Parallel lists indexed by wheel number and filled by Build, so UpdateValue can read and
        /// write a wheel from its index alone.
        /// </summary>
        private readonly IList<Action<int>> _intSetters = new List<Action<int>>();
        private readonly IList<Func<int>> _intGetters = new List<Func<int>>();
        /// <summary>
        /// Starts at -1, and Build sets -1 again each time it runs.
        /// </summary>
        private double _fontSize = -1;
        private Command _submitCmd;
        private string _firstType;
        private string _secondType;
        private string _thirdType;
        private bool _firstIsEnabled;
        /// <summary>
        /// Text of the form "&lt;wheel0&gt; &lt;first unit&gt; &lt;wheel1&gt; &lt;second unit&gt;
        /// &lt;wheel2&gt; &lt;third unit&gt;", rebuilt by every wheel setter.
        /// </summary>
        private string _timeValue;
        /// <summary>
        /// Width of each wheel column, 100 until a caller sets ColumnWidth.
        /// </summary>
        private double _columnWidth = 100;

        #endregion /Fields

        #region Constructors

        public TimePickerViewModel(NS.Common.Xamarin.Forms.Services.Navigation.INavigationService navigationService, IEquipmentConfigurationService equipmentConfigurationService, Services.IIhmService ihmService, IResourceService resourceService) : base(navigationService, equipmentConfigurationService)
        {
            _resourceService = resourceService;
        }

        #endregion /Constructors

        #region Properties

        public double ColumnWidth
        {
            get => _columnWidth;
            set => SetProperty(ref _columnWidth, value);
        }

        public int[] Numbers
        {
            get => _numbers;
            set => SetProperty(ref _numbers, value);
        }

        public int[] Numbers2
        {
            get => _numbers2;
            set => SetProperty(ref _numbers2, value);
        }

        public int[] Numbers3
        {
            get => _numbers3;
            set => SetProperty(ref _numbers3, value);
        }

        /// <summary>
        /// A new value puts its whole-part digits on the wheels, rightmost first: 472 gives 2 on
        /// the first wheel, 7 on the second and 4 on the third.
        /// </summary>
        public decimal Value
        {
            get => _value;
            set
            {
                // Skipping equal values keeps UpdateValue from resetting the digit wheels for no
                // change.
                if (_value == value)
                {
                    return;
                }

                SetProperty(ref _value, value);
                UpdateValue();
            }
        }

        /// <summary>
        /// Every wheel setter rebuilds TimeValue after storing, so the caption follows each scroll.
        /// During Build, the caption uses the unit names the Compute method set just before.
        /// </summary>
        public int IntegerDigit0
        {
            get => _integerDigit0;
            set
            {
                SetProperty(ref _integerDigit0, value);
                OnPropertyChanged(TimeValue);
                TimeValue = UpdateTimeValue();
            }
        }

        public int IntegerDigit1
        {
            get => _integerDigit1;
            set
            {
                SetProperty(ref _integerDigit1, value);
                // TryParse writes 0 on failure and the && stops there, so a Max that does not
                // parse never triggers the reset.
                var max = 0;
                // When the middle wheel times ten equals Max, for example 60 with a Max of "600",
                // the last wheel is reset to 0.
                if (Parameter != null && int.TryParse(Parameter.Max, out max) && max == value * 10)
                {
                    // Setting IntegerDigit2 also rebuilds TimeValue, so on this path the caption
                    // is built twice.
                    IntegerDigit2 = 0;
                }

                TimeValue = UpdateTimeValue();
            }
        }

        public int IntegerDigit2
        {
            get => _integerDigit2;
            set
            {
                SetProperty(ref _integerDigit2, value);
                TimeValue = UpdateTimeValue();
            }
        }

        public int IntegerDigitLength
        {
            get => _integerDigitLength;
            set
            {
                // Keeps UpdateValue's loop within valid indices of both lists; with three
                // registered setters only 1 to 3 pass.
                if (value <= 0 || value > MaxIntegerDigitLength)
                {
                    throw new ArgumentException($"{nameof(IntegerDigitLength)} should between 1 and {MaxIntegerDigitLength}.");
                }

                SetProperty(ref _integerDigitLength, value);
            }
        }

        public string TimeValue
        {
            get => _timeValue;
            set
            {
                SetProperty(ref _timeValue, value);
            }
        }

        /// <summary>
        /// Gets or sets FontSize.
        /// </summary>
        public double FontSize
        {
            get => _fontSize;
            set => SetProperty(ref _fontSize, value);
        }

        /// <summary>
        /// Unit captions come from translations set by the Compute methods; UpdateTimeValue
        /// lower-cases them and accepts null.
        /// </summary>
        public string FirstType
        {
            get => _firstType;
            set
            {
                SetProperty(ref _firstType, value);
            }
        }

        public string SecondType
        {
            get => _secondType;
            set
            {
                SetProperty(ref _secondType, value);
            }
        }

        public string ThirdType
        {
            get => _thirdType;
            set
            {
                SetProperty(ref _thirdType, value);
            }
        }

        /// <summary>
        /// Set only by ComputeTimeMst, and only when Max parses; otherwise it keeps its current
        /// value, false on a new instance.
        /// </summary>
        public bool FirstIsEnabled
        {
            get => _firstIsEnabled;
            set
            {
                SetProperty(ref _firstIsEnabled, value);
            }
        }

        #endregion /Properties

        #region Commands

        /// <summary>
        /// Created on first read and reused afterwards, so bindings see the same command instance.
        /// </summary>
        public Command SubmitCmd
        {
            get
            {
                return _submitCmd ??
                  (_submitCmd = new Command(Submit));
            }
        }

        #endregion /Commands

        #region Private Properties

        /// <summary>
        /// Counts the setters that Build registers, so IntegerDigitLength can only be set after
        /// they are added.
        /// </summary>
        public int MaxIntegerDigitLength => _intSetters.Count;

        #endregion /Private Properties

        public override void Build(Parameter parameter)
        {
            base.Build(parameter);

            // The Compute methods set the digit properties before the setter and getter lists are
            // filled, so UpdateValue must not run until Build ends.
            switch (parameter.DataType)
            {
                case DataType.DT_16_bit_process_time_mst:
                    {
                        ComputeTimeMst();
                    }
                    break;

                case DataType.DT_32_bit_process_time_dhm:
                    {
                        ComputeTimeDhm();
                    }
                    break;

                default:
                    {
                        ComputeTimeHms();
                    }
                    break;
            }

            // The list order matches digit indices 0 to 2 used by UpdateValue.
            _intSetters.Add(digitValue => IntegerDigit0 = digitValue);
            _intSetters.Add(digitValue => IntegerDigit1 = digitValue);
            _intSetters.Add(digitValue => IntegerDigit2 = digitValue);

            _intGetters.Add(() => IntegerDigit0);
            _intGetters.Add(() => IntegerDigit1);
            _intGetters.Add(() => IntegerDigit2);
            FontSize = -1;
            // Must follow the three Add calls; before them MaxIntegerDigitLength is 0 and the
            // setter throws.
            IntegerDigitLength = 3;
        }

        /// <summary>
        /// Converts the wheels back to the base unit; for the default type 1 h 2 min 3 s gives 3600
        /// + 120 + 3 = 3723.
        /// </summary>
        private void Submit(object obj)
        {
            // The locals are named hour, minutes and seconds but hold the units of the data type,
            // for example minutes, seconds and tenths for MST.
            var hour = IntegerDigit0;
            var minutes = IntegerDigit1;
            var seconds = IntegerDigit2;
            switch (Parameter.DataType)
            {
                case DataType.DT_16_bit_process_time_mst:
                    {
                        // MST stores tenths of a second: 2 min 5 s 3 tenths gives 1200 + 50 + 3 =
                        // 1253.
                        hour = hour * 60 * 10;
                        minutes = minutes * 10;
                    }
                    break;

                case DataType.DT_32_bit_process_time_dhm:
                    {
                        // DHM stores minutes: 1 day 2 h 3 min gives 1440 + 120 + 3 = 1563.
                        hour = hour * 24 * 60;
                        minutes = minutes * 60;
                    }
                    break;

                default:
                    {
                        hour = hour * 60 * 60;
                        minutes = minutes * 60;
                    }
                    break;
            }

            // With the HMS wheels the largest total is 23 * 3600 + 59 * 60 + 59 = 86399 seconds.
            var value = hour + minutes + seconds;
            Parameter.Value = value.ToString();
            CloseView();
        }

        private void ComputeTimeDhm()
        {
            FirstType = _resourceService.GetTranslationFromKey("Days");
            SecondType = _resourceService.GetTranslationFromKey("Hours");
            ThirdType = _resourceService.GetTranslationFromKey("Minutes");

            var i = 0;
            // The day wheel offers 0 to 364.
            var days = new int[365];
            // Holds 25 entries, 0 to 24 hours.
            var hours = new int[25];
            var minutes = new int[60];
            for (i = 0; i < 365; i++)
            {
                days[i] = i;
            }

            for (i = 0; i < 25; i++)
            {
                hours[i] = i;
            }

            for (i = 0; i < 60; i++)
            {
                minutes[i] = i;
            }

            Numbers = days;
            Numbers2 = hours;
            Numbers3 = minutes;

            // Splits total minutes into days, hours, minutes: 1563 gives 1, 2, 3. A value that
            // does not parse leaves the wheels at their current values.
            if (int.TryParse(Parameter.Value, out int value))
            {
                IntegerDigit0 = value / 24 / 60;
                // Each part is clamped at 0. A stored -5 gives 0 days and 0 hours by truncating
                // division, then -5 minutes, which is clamped to 0, so all wheels show zero.
                IntegerDigit0 = IntegerDigit0 > 0 ? IntegerDigit0 : 0;
                IntegerDigit1 = (value - (IntegerDigit0 * 24 * 60)) / 60;
                IntegerDigit1 = IntegerDigit1 > 0 ? IntegerDigit1 : 0;
                IntegerDigit2 = value - (IntegerDigit0 * 24 * 60) - (IntegerDigit1 * 60);
                IntegerDigit2 = IntegerDigit2 > 0 ? IntegerDigit2 : 0;
            }
        }

        private void ComputeTimeMst()
        {
            FirstType = _resourceService.GetTranslationFromKey("Minutes");
            SecondType = _resourceService.GetTranslationFromKey("Secondes");
            ThirdType = _resourceService.GetTranslationFromKey("Dixiemes");

            // The seconds wheel keeps 0 to 59 when Max is absent, does not parse, or enables the
            // minutes wheel.
            var maxNumbers = 59;

            if (int.TryParse(Parameter.Max, out int max))
            {
                // The minutes wheel is enabled only when Max exceeds 600 tenths, that is one
                // minute; otherwise the seconds wheel ends at Max / 10, for example 300 gives 0 to
                // 30.
                FirstIsEnabled = max > 600;
                if (!FirstIsEnabled)
                {
                    maxNumbers = max / 10;
                }
            }

            var i = 0;
            var min = new int[60];
            // Sized maxNumbers + 1 so that the wheel includes maxNumbers itself.
            var sec = new int[maxNumbers + 1];
            var dec = new int[10];
            for (i = 0; i <= 59; i++)
            {
                min[i] = i;
            }

            for (i = 0; i <= maxNumbers; i++)
            {
                sec[i] = i;
            }

            for (i = 0; i <= 9; i++)
            {
                dec[i] = i;
            }

            Numbers = min;
            Numbers2 = sec;
            Numbers3 = dec;

            // Splits tenths of a second: 1253 gives 2 min, 5 s, 3 tenths.
            if (int.TryParse(Parameter.Value, out int value))
            {
                IntegerDigit0 = value / 60 / 10;
                IntegerDigit0 = IntegerDigit0 > 0 ? IntegerDigit0 : 0;
                IntegerDigit1 = (value - (IntegerDigit0 * 60 * 10)) / 10;
                IntegerDigit1 = IntegerDigit1 > 0 ? IntegerDigit1 : 0;
                IntegerDigit2 = value - (IntegerDigit0 * 60 * 10) - (IntegerDigit1 * 10);
                IntegerDigit2 = IntegerDigit2 > 0 ? IntegerDigit2 : 0;
            }
        }

        private void ComputeTimeHms()
        {
            FirstType = _resourceService.GetTranslationFromKey("Hours");
            SecondType = _resourceService.GetTranslationFromKey("Minutes");
            ThirdType = _resourceService.GetTranslationFromKey("Secondes");

            var i = 0;
            // Hours run from 0 to 23; minutes and seconds run from 0 to 59.
            var hours = new int[24];
            var minutes = new int[60];
            var seconds = new int[60];
            for (i = 0; i < 24; i++)
            {
                hours[i] = i;
            }

            for (i = 0; i < 60; i++)
            {
                minutes[i] = i;
            }

            for (i = 0; i < 60; i++)
            {
                seconds[i] = i;
            }

            Numbers = hours;
            Numbers2 = minutes;
            Numbers3 = seconds;

            // Splits seconds: 3723 gives 1 h, 2 min, 3 s.
            if (int.TryParse(Parameter.Value, out int value))
            {
                IntegerDigit0 = value / 60 / 60;
                IntegerDigit0 = IntegerDigit0 > 0 ? IntegerDigit0 : 0;
                IntegerDigit1 = (value - (IntegerDigit0 * 60 * 60)) / 60;
                IntegerDigit1 = IntegerDigit1 > 0 ? IntegerDigit1 : 0;
                IntegerDigit2 = value - (IntegerDigit0 * 60 * 60) - (IntegerDigit1 * 60);
                IntegerDigit2 = IntegerDigit2 > 0 ? IntegerDigit2 : 0;
            }
        }

        /// <summary>
        /// A wheel is written only when its digit differs from the current one. Unchanged wheels
        /// are not reassigned, so setter side effects such as the last-wheel reset in IntegerDigit1
        /// do not run for them.
        /// </summary>
        private void UpdateValue()
        {
            for (var intDigitIdx = 0; intDigitIdx < IntegerDigitLength; intDigitIdx++)
            {
                var intDigitValue = GetIntDigitValue(intDigitIdx);

                if (intDigitValue != _intGetters[intDigitIdx]())
                {
                    _intSetters[intDigitIdx](intDigitValue);
                }
            }
        }

        /// <summary>
        /// Returns the decimal digit of the whole part of Value at the given position counted from
        /// the right, or 0 past the left end: for 472, index 0 gives 2 and index 2 gives 4.
        /// </summary>
        private int GetIntDigitValue(int digitIndex)
        {
            // Math.Floor drops the fraction and the "0" format adds no separators, so 472.9
            // becomes "472".
            var index = Math.Floor(Value).ToString("0");
            // For "472", index 2 gives a start of 3 - 3 = 0, which is the "4"; index 3 gives -1,
            // so the method returns 0.
            var startIndex = index.Length - (digitIndex + 1);
            if (startIndex < 0)
            {
                return 0;
            }

            return Convert.ToInt32(index.Substring(startIndex, 1));
        }

        private string UpdateTimeValue()
        {
            // The ?. keeps a null caption from throwing; it prints as an empty gap between the
            // numbers.
            return $"{IntegerDigit0} {FirstType?.ToLower()} {IntegerDigit1} {SecondType?.ToLower()} {IntegerDigit2} {ThirdType?.ToLower()}";
        }
    }
}
