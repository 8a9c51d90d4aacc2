/*
 * Base class for the modal editors of a single equipment parameter. A subclass calls Build to
 * attach the Parameter and derive the title and the factor error text, and may call SetMinMax to
 * resolve the allowed range and its error text. It finishes with CloseView, which asks the
 * configuration view model to refresh the edited parameter and then closes the modal.
 * EquipmentConfigurationService is exposed to subclasses for product settings such as language
 * items and other parameters.
 */
using ValviVio.Mobile.Core.Helpers;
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
    public abstract class DataTypeViewModel : ViewModelBase
    {
        private readonly INavigationService _navigationService;
        private decimal _max;
        private decimal _min;

        protected DataTypeViewModel(INavigationService navigationService, IEquipmentConfigurationService equipmentConfigurationService)
        {
            _navigationService = navigationService;
            EquipmentConfigurationService = equipmentConfigurationService;
            Close = new Command(CloseView);
        }

        public Command Close { get; set; }
        public Parameter Parameter { get; set; }
        public decimal Max
        {
            get
            {
                return _max;
            }

            set
            {
                SetProperty(ref _max, value);
            }
        }

        public decimal Min
        {
            get
            {
                return _min;
            }

            set
            {
                SetProperty(ref _min, value);
            }
        }

        /// <summary>
        /// Filled only by SetMinMax, so it stays null for editors that never call it.
        /// </summary>
        public string ErrorMessage { get; private set; }
        protected IEquipmentConfigurationService EquipmentConfigurationService { get; }
        protected string FactorErrorMessage { get; set; }

        public override Task OnNavigatedTo(object navigationData)
        {
            // Navigation data is ignored; the editor gets its parameter through Build instead.
            return Task.FromResult(true);
        }
        public virtual void Build(Parameter parameter)
        {
            Parameter = parameter;
            Title = ConfigurationObjectHelper.GetInternalizationText(Parameter);
            // Built on each Build from the parameter's Factor, for subclasses to show when a value
            // does not fit that factor.
            FactorErrorMessage = string.Format(MultilingualResources.AppResources.ErrorFactor, parameter.Factor);
        }

        /// <summary>
        /// Each bound is either a number or the name of another product parameter whose Value holds
        /// the number. "100" gives 100 directly, while a name is looked up in AllParameters and its
        /// Value is parsed. An empty bound, or text that does not parse at either step, ends up as
        /// 0.
        /// </summary>
        public virtual void SetMinMax()
        {
            var maxResult = ParameterHelper.GetUIMax(Parameter);
            decimal maxPar = 0;
            if (!string.IsNullOrEmpty(maxResult) && !decimal.TryParse(maxResult, out maxPar))
            {
                var maxParFromProductSettings = EquipmentConfigurationService.ProductSettings.ApplicativeConfigurationProduct.AllParameters.Find(d => d.Name.Equals(maxResult)).Value;
                decimal.TryParse(maxParFromProductSettings, out maxPar);
            }
            Max = maxPar;

            var minResult = ParameterHelper.GetUIMin(Parameter);
            decimal minPar = 0;
            if (!string.IsNullOrEmpty(minResult) && !decimal.TryParse(minResult, out minPar))
            {
                var minParFromProductSettings = EquipmentConfigurationService.ProductSettings.ApplicativeConfigurationProduct.AllParameters.Find(d => d.Name.Equals(minResult)).Value;
                decimal.TryParse(minParFromProductSettings, out minPar);
            }

            Min = minPar;
            // Joins the resolved bounds with the resource texts: Min 0 and Max 100 give the
            // ErrorIntBetween text, "0", the And text and "100", separated by spaces.
            ErrorMessage = $"{MultilingualResources.AppResources.ErrorIntBetween} {Min} {MultilingualResources.AppResources.And} {Max}";
        }

        /// <summary>
        /// Both refresh calls go to the view model that the navigation service returns as current,
        /// and they run before CloseModal. Subclasses can override this to close without
        /// refreshing.
        /// </summary>
        internal virtual void CloseView(object obj = null)
        {
            (_navigationService.GetCurrentViewModel() as EquipmentConfigurationViewModel).Refresh(Parameter);
            (_navigationService.GetCurrentViewModel() as EquipmentConfigurationViewModel).RefreshWithParameter(Parameter);
            _navigationService.CloseModal();
        }
    }
}
