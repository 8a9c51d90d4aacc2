/*
 * Edits a text parameter. Build loads the parameter's value into Value, and the setter refuses
 * text that would not fit in the parameter's bit length. Submit writes Value back to the parameter
 * and closes the view.
 */
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using ValviVio.Mobile.Services.Services.EquipmentConfiguration;
using System;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration.ParameterConfiguration
{
    /// <summary>
    /// Manage String
    /// </summary>
    public class StringViewModel : DataTypeViewModel
    {
        #region Fields

        private string _value;

        #endregion /Fields

        /// <summary>
        /// Initialize a new instance of <see cref="StringViewModel" />
        /// </summary>
        /// <param name="navigationService"></param>
        /// <param name="equipmentConfigurationService"></param>
        public StringViewModel(
            NS.Common.Xamarin.Forms.Services.Navigation.INavigationService navigationService,
            IEquipmentConfigurationService equipmentConfigurationService)
            : base(navigationService, equipmentConfigurationService)
        {
            SubmitCmd = new Command(Submit);
        }

        #region Commands

        public Command SubmitCmd { get; set; }

        #endregion Commands

        #region Properties

        public string Value
        {
            get => _value;
            set
            {
                // A rejected value is dropped, but OnPropertyChanged still fires, so a bound entry
                // re-reads the kept text and drops the extra input.
                if (CanUpdate(value))
                {
                    _value = value;
                }

                OnPropertyChanged();
            }
        }

        #endregion Properties

        public override void Build(Parameter parameter)
        {
            base.Build(parameter);
            Value = parameter.Value;
        }

        public override System.Threading.Tasks.Task OnNavigatedTo(object navigationData)
        {
            return base.OnNavigatedTo(navigationData);
        }

        private void Submit(object obj)
        {
            Parameter.Value = Value;
            CloseView();
        }

        /// <summary>
        /// Allows the text only if its length times 8 bits fits within BitLength. With BitLength
        /// "32", "abcd" (32 bits) passes and "abcde" (40 bits) fails. Null or empty text always
        /// passes, as does any text when BitLength is not an integer.
        /// </summary>
        private bool CanUpdate(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return true;
            }

            if(int.TryParse(Parameter.BitLength, out int bitLenght))
            {
                if(value.Length * 8 > bitLenght)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
