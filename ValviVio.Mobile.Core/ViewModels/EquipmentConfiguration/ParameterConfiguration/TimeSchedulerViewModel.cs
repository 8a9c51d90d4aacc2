/*
 * Edits a time-of-day parameter with hour and minute pickers. Build parses the stored value into
 * Hours and Minutes, and the pickers list their choices from Numbers and Numbers2. Submit stores
 * the chosen time on tomorrow's date before closing the view.
 */
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using ValviVio.Mobile.Services.Services.EquipmentConfiguration;
using System;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration.ParameterConfiguration
{
    public class TimeSchedulerViewModel : DataTypeViewModel
    {
        public TimeSchedulerViewModel(NS.Common.Xamarin.Forms.Services.Navigation.INavigationService navigationService, 
            IEquipmentConfigurationService equipmentConfigurationService) : base(navigationService, equipmentConfigurationService)
        {
            // Hour choices run from 0 to 23 and minute choices from 0 to 59, each entry equal to
            // its index.
            Numbers = new int[24];
            for (int i = 0; i < 24; i++)
            {
                Numbers[i] = i;
            }

            Numbers2 = new int[60];
            for (int i = 0; i < 60; i++)
            {
                Numbers2[i] = i;
            }
        }

        private int _minutes;
        public int Hours
        {
            get => _hours;
            set => SetProperty(ref _hours, value);
        }

        private int _hours;
        public int Minutes
        {
            get => _minutes;
            set => SetProperty(ref _minutes, value);
        }

        #region ColumnWidth Property

        /// <summary>
        /// The column width property.
        /// </summary>
        private double _columnWidth = 100.0;

        /// <summary>
        /// Gets or sets the column width.
        /// </summary>
        public double ColumnWidth
        {
            get => _columnWidth;
            set => SetProperty(ref _columnWidth, value);
        }

        #endregion ColumnWidth Property

        private int[] _numbers;
        public int[] Numbers
        {
            get => _numbers;
            set => SetProperty(ref _numbers, value);
        }

        private int[] _numbers2;
        public int[] Numbers2
        {
            get => _numbers2;
            set => SetProperty(ref _numbers2, value);
        }

        /// <summary>
        /// Each read of this property builds a new Command bound to the parameterless Submit.
        /// </summary>
        public Command SubmitCmd => new Command(Submit);

        public override void Build(Parameter parameter)
        {
            base.Build(parameter);

            // DateTime.Parse uses the current culture and throws on null or unparsable text; only
            // the hour and minute are kept.
            var time = DateTime.Parse(parameter.Value);
            Minutes = time.Minute;
            Hours = time.Hour;
        }

        public void Submit()
        {
            // The date is always tomorrow's: choosing 7 and 30 stores tomorrow at 07:30:00,
            // written by ToString in the current culture's format.
            var nextDay = DateTime.Now.AddDays(1);
            var newDate = new DateTime(nextDay.Year, nextDay.Month, nextDay.Day, Hours, Minutes, 0);
            Parameter.Value = newDate.ToString();
            CloseView();
        }
    }
}
