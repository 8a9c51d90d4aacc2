/*
 * Edits a parameter that holds an IPv4 address. Build splits the display value into four
 * dot-separated strings bound to IPPart1 to IPPart4. Submit converts each part to a byte, packs
 * the four bytes into one unsigned 32-bit number, writes it to the parameter as a decimal string
 * and closes the modal. Any conversion error is shown as a red toast, and the modal stays open.
 */
using ValviVio.Mobile.Core.Services;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.Helper;
using ValviVio.Mobile.Services.Services.EquipmentConfiguration;
using NS.Common.Xamarin.Forms.Services.Navigation;
using NS.Common.Xamarin.Forms.ViewModels;
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration.ParameterConfiguration
{
    public class IPV4ViewModel : DataTypeViewModel
    {
        private readonly IIhmService _ihmService;
        public IPV4ViewModel(INavigationService navigationService, IEquipmentConfigurationService equipmentConfigurationService, IIhmService ihmService) : base(navigationService, equipmentConfigurationService)
        {
            _ihmService = ihmService;
            SubmitCmd = new Command(Submit);
        }

        private string _iPPart1;
        public string IPPart1
        {
            get
            {
                return _iPPart1;
            }

            set
            {
                _iPPart1 = value;
                OnPropertyChanged("IPPart1");
            }
        }
        private string _iPPart2;
        public string IPPart2
        {
            get
            {
                return _iPPart2;
            }

            set
            {
                _iPPart2 = value;
                OnPropertyChanged("IPPart2");
            }
        }
        private string _iPPart3;
        public string IPPart3
        {
            get
            {
                return _iPPart3;
            }

            set
            {
                _iPPart3 = value;
                OnPropertyChanged("IPPart3");
            }
        }
        private string _iPPart4;
        public string IPPart4
        {
            get
            {
                return _iPPart4;
            }

            set
            {
                _iPPart4 = value;
                OnPropertyChanged("IPPart4");
            }
        }
        public Command SubmitCmd { get; set; }
        public override void Build(Parameter parameter)
        {
            base.Build(parameter);
            string iPaddress = ParameterHelper.GetUIValue(parameter);

            // A value without a dot leaves all four parts null. Otherwise the first four pieces
            // are used, so the display value needs at least four of them.
            if (!iPaddress.Contains("."))
                return;

            var tmpIPAd = iPaddress.Split(new[] { '.' });
            IPPart1 = tmpIPAd[0];
            IPPart2 = tmpIPAd[1];
            IPPart3 = tmpIPAd[2];
            IPPart4 = tmpIPAd[3];

        }

        public override Task OnNavigatedTo(object navigationData)
        {
            return base.OnNavigatedTo(navigationData);
        }

        private byte StringTobyteIPV4(string iPPart)
        {
            // A part that does not parse, including an empty or null one, becomes 0, because
            // TryParse sets value to 0 on failure.
            int.TryParse(iPPart, out var value);
            if (value > byte.MaxValue || value < byte.MinValue)
            {
                // MaxValueException throws by itself, so the exception with the 0 to 255 message
                // leaves from inside that call.
                throw MaxValueException($"{MultilingualResources.AppResources.ErrorIntBetween} {byte.MinValue} {MultilingualResources.AppResources.And} {byte.MaxValue}");
            }
            return (byte)value;

        }
        private void Submit(object obj)
        {
            try
            {
                byte[] iPAddressByte = new byte[] { StringTobyteIPV4(IPPart4), StringTobyteIPV4(IPPart3), StringTobyteIPV4(IPPart2), StringTobyteIPV4(IPPart1) };
                Parameter.Value = BitConverter.ToUInt32(iPAddressByte, 0).ToString();
                CloseView(obj);
            }
            catch (Exception ex)
            {
                _ihmService.ShowToastTop(ex.Message, System.Drawing.Color.Red, System.Drawing.Color.White);
            }
        }
        /// <summary>
        /// Throws instead of returning, so callers never receive the Exception it declares.
        /// IPV6ViewModel uses it the same way.
        /// </summary>
        public Exception MaxValueException(string v)
        {
            throw new Exception(v);
        }
    }
}
