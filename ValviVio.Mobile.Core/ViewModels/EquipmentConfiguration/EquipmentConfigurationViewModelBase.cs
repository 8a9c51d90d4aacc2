/*
 * Flattens a product's display tree into one ordered list of configuration rows: each main title,
 * then its secondary titles with their visible items, then the main title's own visible
 * parameters, commands and identifications. Derived view models call
 * BuildConfigurationItemViewModel with a settings context and a target list. Each main title's
 * list is built recursively and then numbered from a counter kept for the life of the instance.
 * Every parameter-like row gets the same navigation, configuration, dialog, resource and BLE
 * messaging services that were handed to this base.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NS.Common.Xamarin.Forms.Services.Dialog;
using NS.Common.Xamarin.Forms.Services.Navigation;
using NS.Common.Xamarin.Forms.ViewModels;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using ValviVio.Mobile.Services.Services.EquipmentConfiguration;
using Xamarin.Forms.Internals;
using ValviVio.Mobile.Services.Services.Ble;
using ValviVio.Mobile.Services.Services;

namespace ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration
{
    public abstract class EquipmentConfigurationViewModelBase : ViewModelBase
    {
        private readonly IBleMessagingService _bleMessagingService;
        private readonly IResourceService _resourceService;
        /// <summary>
        /// Next Order value to hand out; it is never reset, so a second build on the same instance
        /// continues numbering where the first one stopped.
        /// </summary>
        private int _globalOrderCounter;

        protected EquipmentConfigurationViewModelBase(INavigationService navigationService, IEquipmentConfigurationService equipmentConfigurationService, IDialogService dialogService, IResourceService resourceService, IBleMessagingService bleMessagingService)
        {
            _bleMessagingService = bleMessagingService;
            _resourceService = resourceService;

            DialogService = dialogService;
            NavigationService = navigationService;
            EquipmentConfigurationService = equipmentConfigurationService;
        }

        public IDialogService DialogService { get; }

        protected INavigationService NavigationService { get; }

        protected IEquipmentConfigurationService EquipmentConfigurationService { get; }

        public override Task OnNavigatedTo(object navigationData)
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// Appends to the caller's list rather than replacing it, so any rows already in items stay
        /// in front of the new ones.
        /// </summary>
        protected void BuildConfigurationItemViewModel(ProductSettingsContext context, List<ConfigurationItemViewModel> items)
        {
            context.ApplicativeConfigurationProduct.AllParameters.Count();

            // SelectMany runs BuildMainTitleViewModel once per main title in display order, and
            // each call numbers its rows before the next starts, so Order values are contiguous
            // across all main titles.
            context.ApplicativeConfigurationProduct.Display.MainTitles.SelectMany(BuildMainTitleViewModel)
                   .ForEach(d => items.Add(d));
        }

        /// <summary>
        /// Builds the rows for one main title and assigns Order to all of them, including the
        /// secondary-title rows, which BuildSecondaryTitleViewModel leaves unnumbered.
        /// </summary>
        private List<ConfigurationItemViewModel> BuildMainTitleViewModel(MainTitle mainTitle)
        {
            MainTitleViewModel mainTitleViewModel = new MainTitleViewModel(mainTitle);

            List<ConfigurationItemViewModel> viewModels = new List<ConfigurationItemViewModel>()
            {
                mainTitleViewModel
            };

            // Secondary titles and their items come before the main title's own parameters, so
            // those parameters appear after every secondary section.
            viewModels.AddRange(mainTitle.SecondaryTitles.SelectMany(BuildSecondaryTitleViewModel));

            // Items whose Display flag is false get no row and so consume no Order value.
            viewModels.AddRange(
                mainTitle.Parameters.Where(d => d.Display)
                    .Select(parameter => new ParameterViewModel(parameter,
                        NavigationService,
                        EquipmentConfigurationService,
                        DialogService,
                        _resourceService,
                        _bleMessagingService)));

            viewModels.AddRange(
                mainTitle.Commands.Where(d => d.Display)
                    .Select(parameter => new ParameterViewModel(parameter,
                        NavigationService,
                        EquipmentConfigurationService,
                        DialogService,
                        _resourceService,
                        _bleMessagingService)));

            viewModels.AddRange(
                mainTitle.Identifications.Where(d => d.Display).Select(parameter => new ParameterViewModel(parameter,
                    NavigationService,
                    EquipmentConfigurationService,
                    DialogService,
                    _resourceService,
                    _bleMessagingService)));

            // Example: with the counter at 0, a main title holding one secondary title with two
            // visible parameters, plus one visible parameter of its own, yields main 0, secondary
            // 1, its parameters 2 and 3, then the main parameter 4.
            foreach (ConfigurationItemViewModel vm in viewModels)
            {
                vm.Order = _globalOrderCounter;
                _globalOrderCounter++;
            }

            return viewModels;
        }

        /// <summary>
        /// Returns the secondary title row followed by its visible parameters, commands and
        /// identifications, all of them rendered as ParameterViewModel rows.
        /// </summary>
        private List<ConfigurationItemViewModel> BuildSecondaryTitleViewModel(SecondaryTitle secondaryTitle)
        {
            List<ConfigurationItemViewModel> viewModels = new List<ConfigurationItemViewModel>()
            {
                new SecondaryTitleViewModel(secondaryTitle, DialogService)
            };

            viewModels.AddRange(
                secondaryTitle.Parameters.Where(d => d.Display)
                    .Select(parameter => new ParameterViewModel(parameter,
                        NavigationService,
                        EquipmentConfigurationService,
                        DialogService,
                        _resourceService,
                        _bleMessagingService)));

            viewModels.AddRange(
                secondaryTitle.Commands.Where(d => d.Display)
                    .Select(parameter => new ParameterViewModel(parameter,
                        NavigationService,
                        EquipmentConfigurationService,
                        DialogService,
                        _resourceService,
                        _bleMessagingService)));

            viewModels.AddRange(
                secondaryTitle.Identifications.Where(d => d.Display)
                    .Select(parameter => new ParameterViewModel(parameter,
                        NavigationService,
                        EquipmentConfigurationService,
                        DialogService,
                        _resourceService,
                        _bleMessagingService)));

            return viewModels;
        }
    }
}
