/*
 * Lets the user type one block address and send interrogation, attribution or erase commands for
 * it. Each command sends the old-generation request first and shows its boolean result as a short
 * toast. It then sends the new-generation request and shows that outcome in a dialog. The typed
 * text is parsed into _shortBlockAddress on every change. CanSubmit gates interrogation and
 * attribution, so another tap during a running exchange is ignored until the command ends.
 */
using System.Threading.Tasks;
using ValviVio.Mobile.Core.Helpers;
using ValviVio.Mobile.Services.Services;
using ValviVio.Mobile.Services.Services.DirectAddressing;
using NS.Common.Xamarin.Forms.Services.Dialog;
using NS.Common.Xamarin.Forms.ViewModels;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.ViewModels.DirectAddressing
{
    public class DirectAddressingViewModel : ViewModelBase
    {
        private readonly IDialogService _dialogService;
        private readonly IDirectAddressingService _directAddressingService;
        private readonly IResourceService _resourceService;
        /// <summary>
        /// Last parsed address, read by all three commands; TryParse leaves it 0 when the text is
        /// not a valid short.
        /// </summary>
        private short _shortBlockAddress;
        private string _blockAddress;
        private bool _isToastVisible;
        private string _toastText;
        private bool _canSubmit;

        public DirectAddressingViewModel(
            IResourceService resourceService,
            IDirectAddressingService bleMessagingService,
            IDialogService dialogService)
        {
            _directAddressingService = bleMessagingService;
            _resourceService = resourceService;
            Title = _resourceService.GetTranslationFromKey("BlockAddressing");

            SendInterrogationCmd = new Command(async () => await SendInterrogation());
            SendAttributionCmd = new Command(async () => await SendAttribution());
            SendEraseCmd = new Command(async () => await SendErase());
            
            InterrogationIco = FormattedText.ImageWithText(20, '\uE929', "calberixV1", 0, string.Empty);
            AttributionIco = FormattedText.ImageWithText(20, '\uE91B', "calberixV1", 0, string.Empty);
            EraseIco = FormattedText.ImageWithText(20, '\uE92E', "calberixV1", 0, string.Empty);
            
            _dialogService = dialogService;
        }

        public bool IsToastVisible
        {
            get => _isToastVisible;
            set => SetProperty(ref _isToastVisible, value);
        }

        public string ToastText
        {
            get => _toastText;
            set => SetProperty(ref _toastText, value);
        }

        public string BlockAddress
        {
            get => _blockAddress;
            set
            {
                // The toast text is always set to the max-address error, but the toast shows only
                // when the parsed value exceeds 1022. For example, "1023" gives CanSubmit false
                // with the toast shown. "abc" and "40000" both fail TryParse and leave 0, so
                // CanSubmit is false and the toast stays hidden.
                SetProperty(ref _blockAddress, value);

                CanSubmit = ParseBlockAddress();

                ToastText = _resourceService.GetTranslationFromKey("AddressMaxError");

                IsToastVisible = _shortBlockAddress > 1022;
            }
        }

        /// <summary>
        /// Parses the typed text into _shortBlockAddress; true for 0 to 1022.
        /// </summary>
        private bool ParseBlockAddress() => short.TryParse(BlockAddress, out _shortBlockAddress) && _shortBlockAddress < 1023 && _shortBlockAddress >= 0;

        public bool CanSubmit
        {
            get => _canSubmit;
            set => SetProperty(ref _canSubmit, value);
        }

        public FormattedString InterrogationIco { get; set; }
        public FormattedString AttributionIco { get; set; }
        public FormattedString EraseIco { get; set; }
        public Command SendInterrogationCmd { get; internal set; }
        public Command SendAttributionCmd { get; internal set; }
        public Command SendEraseCmd { get; internal set; }

        public override Task OnNavigatedTo(object navigationData)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// CanSubmit stays false and IsBusy true while running. The old-generation interrogation of
        /// the typed address goes first, then the new-generation interrogation, which returns the
        /// address it read. A result of -1 shows no dialog. Otherwise the dialog says whether it
        /// matches the typed address, e.g. typed 12 and read 12 gives "AddressWell".
        /// </summary>
        private async Task SendInterrogation()
        {
            if (CanSubmit)
            {
                CanSubmit = false;
                IsBusy = true;
                var oldGenResult = await _directAddressingService.SendInterrogationOldGeneration(_shortBlockAddress);

                ShowToast(oldGenResult);

                short newGenResult = await _directAddressingService.SendInterrogationNewGeneration();

                IsBusy = false;

                if (newGenResult != -1)
                {
                    string alertText = (newGenResult == _shortBlockAddress) ? 
                        _resourceService.GetTranslationFromKey("AddressWell") : 
                        _resourceService.GetTranslationFromKey("AddressNot");

                    await _dialogService.ShowMessageAsync(
                        _resourceService.GetTranslationFromKey("Addressed"),
                           alertText,
                              _resourceService.GetTranslationFromKey("Ok"));
                }
            }

            // Re-enabled on the way out only if the address typed now is valid.
            CanSubmit = ParseBlockAddress();
        }

        /// <summary>
        /// Same gating as SendInterrogation. Only a TimeoutException from the new-generation call
        /// is caught; it is logged and clears IsBusy, and no dialog appears.
        /// </summary>
        private async Task SendAttribution()
        {
            if (CanSubmit)
            {
                CanSubmit = false;
                IsBusy = true;
                var oldGenResult = await _directAddressingService.SendAttributionOldGeneration(_shortBlockAddress);

                ShowToast(oldGenResult);

                try
                {
                    bool newGenResult = await _directAddressingService.SendAttributionNewGeneration(_shortBlockAddress);

                    IsBusy = false;

                    string alertText = (newGenResult) ?
                        _resourceService.GetTranslationFromKey("AddressWellAssigned") :
                        _resourceService.GetTranslationFromKey("AddressNotAssigned");

                    await _dialogService.ShowMessageAsync(
                        _resourceService.GetTranslationFromKey("Addressed"),
                        alertText,
                        _resourceService.GetTranslationFromKey("Ok"));
                }
                catch (System.TimeoutException)
                {
                    System.Console.WriteLine("Aucun bloc trouvé");
                    IsBusy = false;
                }
            }

            CanSubmit = ParseBlockAddress();
        }

        /// <summary>
        /// Unlike the other two commands, erase neither checks nor changes CanSubmit. It therefore
        /// runs with whatever _shortBlockAddress the last parse left, which is 0 when the current
        /// text is invalid. The new-generation erase takes no address, and a TimeoutException from
        /// it is logged and clears IsBusy without a dialog.
        /// </summary>
        private async Task SendErase()
        {
            IsBusy = true;
            var oldGenResult = await _directAddressingService.SendEraseOldGeneration(_shortBlockAddress);

            ShowToast(oldGenResult);

            try
            {
                bool newGenResult = await _directAddressingService.SendEraseNewGeneration();

                IsBusy = false;

                string alertText = (newGenResult) ?
                    _resourceService.GetTranslationFromKey("AddressWellClear") :
                    _resourceService.GetTranslationFromKey("AddressNotClear");

                await _dialogService.ShowMessageAsync(
                    _resourceService.GetTranslationFromKey("Addressed"),
                    alertText,
                    _resourceService.GetTranslationFromKey("Ok"));
            }
            catch (System.TimeoutException)
            {
                System.Console.WriteLine("Aucun bloc trouvé");
                IsBusy = false;
            }
        }

        /// <summary>
        /// Hides the toast after 1666 ms from a main-thread callback that is not awaited, so the
        /// caller goes on to the new-generation request while the toast is still visible.
        /// </summary>
        private void ShowToast(bool res)
        {
            IsToastVisible = true;
            ToastText = res ? _resourceService.GetTranslationFromKey("Addressed") : _resourceService.GetTranslationFromKey("NotAddressed");
            Device.BeginInvokeOnMainThread(async () =>
            {
                await Task.Delay(1666);
                IsToastVisible = false;
            });
        }
    }
}
