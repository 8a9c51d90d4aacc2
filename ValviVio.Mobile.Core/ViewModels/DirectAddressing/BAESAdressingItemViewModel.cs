/*
 * Wraps one BAES addressing item as a list row and runs its addressing and erase exchanges.
 * AddressingCmd toggles the block. A block not flagged IsOG first tries the new-generation service
 * call. If that does not settle the state, the old-generation command is sent and the user is
 * asked whether the block reacted. Addressed writes through to the wrapped model with a UTC
 * timestamp, and after each exchange the Parent group recounts its addressed children;
 * GroupBAESAddressingViewModel sets Parent and IsOG.
 */
using System;
using System.Threading.Tasks;
using ValviVio.Mobile.Services.Services;
using ValviVio.Mobile.Services.Services.BAES;
using ValviVio.Mobile.Services.Services.DirectAddressing;
using NS.Common.Xamarin.Forms.Services.Dialog;
using NS.Common.Xamarin.Forms.Services.Navigation;
using NS.Common.Xamarin.Forms.ViewModels;
using Plugin.BluetoothLE;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.ViewModels.DirectAddressing
{
    public class BAESAdressingItemViewModel : ViewModelBase
    {
        private readonly IDirectAddressingService _directAddressingService;
        private readonly IDialogService _dialogService;
        private readonly IResourceService _resourceService;
        private readonly INavigationService _navigationService;
        /// <summary>
        /// Seeded from the model in the constructor; afterwards the Addressed setter keeps field
        /// and model in step.
        /// </summary>
        private bool _isAddressed;
        private Command _addressingCmd;
        private Command _showInfoCmd;

        public BAESAdressingItemViewModel(
                BAESAdressingItemModel item, 
                INavigationService navigationService, 
                IDirectAddressingService directAddressingService, 
                IDialogService dialogService, 
                IResourceService resourceService)
        {
            Item = item;
            _directAddressingService = directAddressingService;
            _dialogService = dialogService;
            _resourceService = resourceService;
            _navigationService = navigationService;
            _isAddressed = Item.IsAddressed;
        }

        /// <summary>
        /// Joins number and reference with a slash, e.g. Numero 12 and Reference "R1" give "12/R1".
        /// </summary>
        public string NumeroReference => Item.Numero + "/" + Item.Reference;

        public string Zone => Item.Zone ?? "";

        public string Information => Item.Information ?? "";

        public bool Addressed
        {
            get => _isAddressed;
            // Item.IsAddressed is updated and LastUpdate restamped on every set, even when the
            // value does not change.
            set
            {
                SetProperty(ref _isAddressed, value);

                Item.IsAddressed = _isAddressed;
                Item.LastUpdate = DateTime.SpecifyKind(DateTime.UtcNow, DateTimeKind.Utc);
            }
        }

        public BAESAdressingItemModel Item { get; set; }

        public bool IsOG { get; set; }

        public GroupBAESAddressingViewModel Parent { get; set; }

        public Command AddressingCmd => _addressingCmd ?? 
            (_addressingCmd = new Command(async() => await AddressingBlock()));

        public Command ShowInfoCmd => _showInfoCmd ?? 
            (_showInfoCmd = new Command(async () => await ShowInfo()));

        public override Task OnNavigatedTo(object navigationData)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Marks the page on top of the navigation stack as busy rather than this row, then asks
        /// Parent to recount; Parent must already be set.
        /// </summary>
        private async Task AddressingBlock()
        {
            _navigationService.GetCurrentViewModel().IsBusy = true;
            if (Addressed)
                await EraseAddress();
            else
                await SetAddress();
            _navigationService.GetCurrentViewModel().IsBusy = false;
            Parent.Notify();
        }

        /// <summary>
        /// After the Yes/No confirmation, new-generation erase is tried only for non-IsOG blocks,
        /// and any exception from it is logged and swallowed. If the block is still addressed
        /// (IsOG, a false result or an exception), the old-generation erase is sent to Item.Adresse
        /// without reading its result. The user's answer to the "ErasedBlock" question then
        /// decides: Yes clears Addressed, No keeps it set.
        /// </summary>
        private async Task EraseAddress()
        {
            // This is the block that was addressed previously
            // We remove the address
            bool confirmErase = await _dialogService.ShowMessageAsync(
                _resourceService.GetTranslationFromKey("DirectAddressing"),
                _resourceService.GetTranslationFromKey("SendErase") + "?",
                _resourceService.GetTranslationFromKey("Yes"),
                _resourceService.GetTranslationFromKey("No"));

            if (confirmErase)
            {
                try
                {
                    // New gen
                    if (!IsOG && await _directAddressingService.SendEraseNewGeneration())
                        Addressed = false;
                }
                catch
                {
                    Console.WriteLine("Aucun bloc newG trouvé");
                }

                if (Addressed)
                {
                    await _directAddressingService.SendEraseOldGeneration(Item.Adresse);

                    confirmErase = await _dialogService.ShowMessageAsync(
                        _resourceService.GetTranslationFromKey("DirectAddressing"),
                        _resourceService.GetTranslationFromKey("ErasedBlock"),
                        _resourceService.GetTranslationFromKey("Yes"),
                        _resourceService.GetTranslationFromKey("No"));

                    Addressed = !confirmErase;
                }
            }
        }

        /// <summary>
        /// Mirrors EraseAddress without the opening confirmation. Non-IsOG blocks get
        /// new-generation attribution first. Any block still unaddressed then gets old-generation
        /// attribution and a Yes/No question whose answer becomes Addressed.
        /// </summary>
        private async Task SetAddress()
        {
            try
            {
                // New gen
                if (!IsOG && await _directAddressingService.SendAttributionNewGeneration(Item.Adresse))
                    Addressed = true;
            }
            catch
            {
                Console.WriteLine("Aucun bloc newG trouvé");
            }

            if (!Addressed)
            {
                await _directAddressingService.SendAttributionOldGeneration(Item.Adresse);

                var blockHasBeenAddresed = await WaitAnwser();
                Addressed = blockHasBeenAddresed;
            }
        }

        /// <summary>
        /// Opens the dialog only when Information holds non-blank text.
        /// </summary>
        private async Task ShowInfo()
        {
            if (!string.IsNullOrWhiteSpace(Information))
            {
                await _dialogService.ShowMessageAsync(
                _resourceService.GetTranslationFromKey("Informations"),
                Information,
                _resourceService.GetTranslationFromKey("Ok"));
            }
        }

        /// <summary>
        /// True when the user answers Yes to the "BlockAddressed" question.
        /// </summary>
        private async Task<bool> WaitAnwser() => await _dialogService.ShowMessageAsync(
            _resourceService.GetTranslationFromKey("DirectAddressing"),
            _resourceService.GetTranslationFromKey("BlockAddressed"),
            _resourceService.GetTranslationFromKey("Yes"),
            _resourceService.GetTranslationFromKey("No"));
    }
}
