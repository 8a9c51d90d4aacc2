/*
 * Edits an IPv6 address as eight groups, reusing the IPv4 editor for the first four parts, the
 * base build steps and the exception helper. It sends "LandScape" through the messaging service
 * when created, and sends "Portrait" after a successful submit or when navigation returns to it.
 * Submit checks each group as hex, pads each group to four digits and joins them without
 * separators into one upper-case string for the parameter, then closes the modal. A failed check
 * shows the range message as a toast.
 */
using ValviVio.Mobile.Core.Services;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.Helper;
using ValviVio.Mobile.Services.Services;
using ValviVio.Mobile.Services.Services.EquipmentConfiguration;
using NS.Common.Xamarin.Forms.Services.Navigation;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration.ParameterConfiguration
{
    public class IPV6ViewModel : IPV4ViewModel
    {
        private readonly IIhmService _ihmService;
        private readonly IMessagingService _messagingService;
        public IPV6ViewModel(INavigationService navigationService, IEquipmentConfigurationService equipmentConfigurationService, IIhmService ihmService, IMessagingService messagingService) : base(navigationService, equipmentConfigurationService, ihmService)
        {
            _messagingService = messagingService;
            // Sent from the constructor, so the orientation request goes out as soon as the view
            // model is created, before Build runs.
            _messagingService.Send(this, "LandScape");
            _ihmService = ihmService;
            SubmitCmd = new Command(Submit);
        }

        private string _iPPart5;

        public string IPPart5
        {
            get
            {
                return _iPPart5;
            }

            set
            {
                _iPPart5 = value;
                OnPropertyChanged("IPPart5");
            }
        }
        private string _iPPart6;
        public string IPPart6
        {
            get
            {
                return _iPPart6;
            }

            set
            {
                _iPPart6 = value;
                OnPropertyChanged("IPPart6");
            }
        }

        private string _iPPart7;
        public string IPPart7
        {
            get
            {
                return _iPPart7;
            }

            set
            {
                _iPPart7 = value;
                OnPropertyChanged("IPPart7");
            }
        }

        private string _iPPart8;
        public string IPPart8
        {
            get
            {
                return _iPPart8;
            }

            set
            {
                _iPPart8 = value;
                OnPropertyChanged("IPPart8");
            }
        }

        /// <summary>
        /// Hides the inherited SubmitCmd. The IPv4 constructor still sets the inherited property to
        /// the IPv4 Submit, while this property gets the IPv6 Submit, so code that reaches the
        /// command through this type runs the hex check.
        /// </summary>
        public new Command SubmitCmd { get; set; }
        public override void Build(Parameter parameter)
        {
            // The IPv4 Build runs first. An address written with colons has no dot, so that Build
            // returns early and leaves the parts to the code below.
            base.Build(parameter);
            var iPaddress = ParameterHelper.GetUIValue(parameter);


            if (!iPaddress.Contains(":"))
                return;

            var tmpIPAd = iPaddress.Split(new[] { ':' });

            // Only a split into exactly eight pieces fills the parts. A form such as "fe80::1"
            // splits into three pieces and leaves every part unset.
            if (tmpIPAd.Length == 8)
            {
                IPPart1 = tmpIPAd[0];
                IPPart2 = tmpIPAd[1];
                IPPart3 = tmpIPAd[2];
                IPPart4 = tmpIPAd[3];
                IPPart5 = tmpIPAd[4];
                IPPart6 = tmpIPAd[5];
                IPPart7 = tmpIPAd[6];
                IPPart8 = tmpIPAd[7];
            }

        }

        public override Task OnNavigatedTo(object navigationData)
        {
            return base.OnNavigatedTo(navigationData);
        }

        public override async Task OnResumeAfterNavigationGoBack(object navigationData)
        {
            // Also sends "Portrait" when the page resumes after a back navigation, in addition to
            // the send after a successful Submit.
            _messagingService.Send(this, "Portrait");
        }

        private void Submit(object obj)
        {
            try
            {
                VerifyParts();

                // Groups are padded to four digits, joined without separators and upper-cased,
                // e.g. "fe80" and "1" become "FE800001".
                var IPv6 = string.Concat(new[] { IPPart1, IPPart2, IPPart3, IPPart4, IPPart5, IPPart6, IPPart7, IPPart8 }.Select(p => p.PadLeft(4, '0')));
                Parameter.Value = IPv6.ToUpper();

                CloseView(obj);
                // Sent after CloseView, so the portrait request follows the modal closing. It is
                // not sent when the check fails, because the exception skips this line.
                _messagingService.Send(this, "Portrait");

            }
            catch (Exception ex)
            {
                _ihmService.ShowToastTop(ex.Message, System.Drawing.Color.Red, System.Drawing.Color.White);
            }
        }

        private void VerifyParts()
        {
            try
            {
                VerifyPart(IPPart1);
                VerifyPart(IPPart2);
                VerifyPart(IPPart3);
                VerifyPart(IPPart4);
                VerifyPart(IPPart5);
                VerifyPart(IPPart6);
                VerifyPart(IPPart7);
                VerifyPart(IPPart8);
            }
            catch
            {
                // A failure in any group, including a null group that makes Regex.Matches throw,
                // is reported with one message naming the range 0 to ffff. The interpolated 0x0000
                // prints as "0".
                throw MaxValueException($"{MultilingualResources.AppResources.ErrorIntBetween} {0x0000} {MultilingualResources.AppResources.And} ffff");
            }
        }

        private void VerifyPart(string iPPart)
        {
            // Checks the group two characters at a time, parsing each pair as a hex byte, so
            // "fe80" checks "fe" and "80". A non-hex pair makes Convert.ToByte throw a
            // FormatException, which VerifyParts turns into the range message.
            foreach (string group in Regex.Matches(iPPart, "..").Cast<Match>().Select(m => m.Value).ToArray())
                Convert.ToByte(group, 16);
        }
    }
}
