/*
 * Builds the app's dependency-injection container with Microsoft.Extensions.DependencyInjection
 * and hands out instances from it. RegisterDependencies fills one ServiceCollection, first with
 * view models and then with services, and turns it into a ServiceProvider. Both Resolve overloads
 * read from that provider. Every view model is transient, so each resolution builds a new one and
 * pulls its constructor dependencies from the same provider, while most services are singletons
 * shared for the provider's lifetime. RegisterDependencies must run before any Resolve call.
 */
using ValviVio.Mobile.Core.Services;
using ValviVio.Mobile.Core.Services.UploadConfigurationServices;
using ValviVio.Mobile.Core.ViewModels;
using ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration;
using ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration.ParameterConfiguration;
using ValviVio.Mobile.Core.ViewModels.FileExplorer;
using ValviVio.Mobile.Core.ViewModels.LightsCalibrations;
using ValviVio.Mobile.Core.ViewModels.LightsCalibrations.AutomaticCalibrations;
using ValviVio.Mobile.Core.ViewModels.LightsCalibrations.ManualCalibrations;
using ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration.Qualification;
using ValviVio.Mobile.Services.Services;
using ValviVio.Mobile.Services.Services.Ble;
using ValviVio.Mobile.Services.Services.Ble.Bootloader;
using ValviVio.Mobile.Services.Services.EquipmentConfiguration;
using ValviVio.Mobile.Services.Services.FileExplorer;
using ValviVio.Mobile.Services.Services.LightCab;
using ValviVio.Mobile.Services.Services.SmartTool;
using ValviVio.Mobile.Services.Services.WebClient;
using ValviVio.Mobile.Services.Services.XMLParserService;
using Microsoft.Extensions.DependencyInjection;
using NS.Common.Xamarin.Forms.Core;
using NS.Common.Xamarin.Forms.Services.Dialog;
using NS.Common.Xamarin.Forms.Services.Navigation;
using System;
using ValviVio.Mobile.Core.ViewModels.Bootloader;
using ValviVio.Mobile.Services.Services.Battery;
using ValviVio.Mobile.Core.ViewModels.Tutoriel;
using ValviVio.Mobile.Core.ViewModels.DirectAddressing;
using ValviVio.Mobile.Services.Services.DirectAddressing;
using ValviVio.Mobile.Services.Services.TimeScheduler;
using ValviVio.Mobile.Services.Services.User;
using ValviVio.Mobile.Services.Services.Archive;
using Xamarin.Forms;
using ValviVio.Mobile.Services.Services.Dali;
using ValviVio.Mobile.Services.Services.BAES;

namespace ValviVio.Mobile.Core.Core
{
    /// <summary>
    /// Abstract, so it is used through a subclass. The subclass can override RegisterServices,
    /// while RegisterViewModels is private and stays fixed here.
    /// </summary>
    public abstract class DependencyLocatorBase : IDependencyLocator
    {
        /// <summary>
        /// Null until RegisterDependencies runs. Every singleton registered below lives inside this
        /// one provider, so replacing it discards them.
        /// </summary>
        private ServiceProvider _serviceProvider;

        /// <summary>
        /// Each call starts from an empty collection and builds a new provider, so a second call
        /// produces fresh singletons instead of reusing the earlier ones.
        /// </summary>
        public void RegisterDependencies()
        {
            var serviceCollection = new ServiceCollection();
            // Order only matters when one service type is added twice, because a single resolution
            // then returns the last registration. Constructor dependencies are matched when an
            // instance is requested, after the provider is built, so view models can be registered
            // before the services they need.
            RegisterViewModels(serviceCollection);
            RegisterServices(serviceCollection);
            _serviceProvider = serviceCollection.BuildServiceProvider();
        }

        /// <summary>
        /// Returns null (the default of T) for a type with no registration instead of throwing. It
        /// throws NullReferenceException if called before RegisterDependencies.
        /// </summary>
        public T Resolve<T>() => _serviceProvider.GetService<T>();

        /// <summary>
        /// Non-generic form for callers that only know the type at run time. It gives the same null
        /// result for unregistered types.
        /// </summary>
        public object Resolve(Type dependencyType) => _serviceProvider.GetService(dependencyType);

        /// <summary>
        /// AddSingleton creates one instance on first request and returns it for every later
        /// request to this provider. AddTransient creates a new instance per request. A singleton
        /// that takes a transient in its constructor keeps the one instance it received.
        /// </summary>
        protected virtual void RegisterServices(IServiceCollection serviceCollection)
        {
            // Singleton, so every view model resolved from this provider shares one navigation
            // service instance and whatever state it holds.
            serviceCollection.AddSingleton<INavigationService, MasterDetailNavigationService>();
            serviceCollection.AddTransient<IDialogService, DialogService>();
            serviceCollection.AddTransient<IUploadConfigurationServiceFactory, UploadConfigurationServiceFactory>();
            serviceCollection.AddSingleton<IEquipmentConfigurationService, EquipmentConfigurationService>();
            serviceCollection.AddSingleton<IFileExplorerService, FileExplorerService>();
            serviceCollection.AddSingleton<ValviVio.Mobile.Services.Services.Storage.IStorageService, ValviVio.Mobile.Services.Services.Storage.StorageService>();
            serviceCollection.AddSingleton<IBleService, BleService>();
            serviceCollection.AddSingleton<IBleMessagingService, BleMessagingService>();
            serviceCollection.AddSingleton<INfcCommunicationService, NfcCommunicationService>();
            serviceCollection.AddTransient<IIhmService, IhmService>();
            serviceCollection.AddSingleton<IBleAdapter, BluetoothLEAdapter>();
            serviceCollection.AddSingleton<IMessagingService, MessagingService>();
            serviceCollection.AddSingleton<IBatteryService, BatteryService>();
            // Transient, so each consumer gets its own serializer instance.
            serviceCollection.AddTransient<IEquipmentConfigurationContextSerializer, EquipmentConfigurationContextSerializer>();
            serviceCollection.AddTransient<IResourceService, ResourceService>();
            // Registered under their own concrete types, so they must be requested as
            // NitooCalibrationService or CPCalibrationService directly, not through an interface.
            // Each is still a single shared instance.
            serviceCollection.AddSingleton<NitooCalibrationService, NitooCalibrationService>();
            serviceCollection.AddSingleton<CPCalibrationService, CPCalibrationService>();
            serviceCollection.AddSingleton<ICalibrationManagerService, CalibrationManagerService>();
            serviceCollection.AddSingleton<IArchiveService, ArchiveService>();
            serviceCollection.AddSingleton<ISmartToolService, SmartToolService>();
            serviceCollection.AddSingleton<IXmlParserService, XmlParserService>();
            serviceCollection.AddSingleton<IWebClientService, WebClientService>();
            serviceCollection.AddSingleton<IBootloaderService, BootloaderService>();
            serviceCollection.AddSingleton<IPairingStatusService, PairingStatusService>();
            serviceCollection.AddSingleton<IDirectAddressingService, DirectAddressingService>();
            serviceCollection.AddSingleton<ITimeSchedulerService, TimeSchedulerService>();
            serviceCollection.AddSingleton<IUserService, UserService>();
            serviceCollection.AddSingleton<IZcluServiceFactory, ZcluServiceFactory>();
            serviceCollection.AddTransient<IFilePickerService, FilePickerService>();
            serviceCollection.AddSingleton<IIrPowerService, IrPowerService>();
            serviceCollection.AddSingleton<ILVS2FileReaderService, LVS2FileReaderService>();
            serviceCollection.AddSingleton<IBaesContext, BaesContext>();
            serviceCollection.AddTransient<ICheckGatewayVersionService, CheckGatewayVersionService>();
            serviceCollection.AddSingleton<IDaliService, DaliService>();
            serviceCollection.AddSingleton<IParameterModuleService, ParameterModuleService>();
        }

        /// <summary>
        /// Private and not virtual, so subclasses cannot change this list. Each view model is
        /// registered only as its concrete type, without an interface, so callers resolve it by
        /// that exact type and get a new instance each time.
        /// </summary>
        private void RegisterViewModels(IServiceCollection serviceCollection)
        {
            serviceCollection.AddTransient<RootViewModel>();

            serviceCollection.AddTransient<MenuViewModel>();
            serviceCollection.AddTransient<MenuItemViewModel>();



            serviceCollection.AddTransient<EquipmentConfigurationViewModel>();
            serviceCollection.AddTransient<ConnectionViewModel>();
            serviceCollection.AddTransient<GatewayFoundViewModel>();
            serviceCollection.AddTransient<ScanProductViewModel>();
            serviceCollection.AddTransient<EquipmentCompareViewModel>();
            serviceCollection.AddTransient<DeviceFoundViewModel>();


            serviceCollection.AddTransient<DictionaryViewModel>();
            serviceCollection.AddTransient<SignedIntViewModel>();
            serviceCollection.AddTransient<PercentageViewModel>();
            serviceCollection.AddTransient<BitmapViewModel>();


            serviceCollection.AddTransient<UploadConfigurationViewModel>();
            serviceCollection.AddTransient<SitesViewModel>();
            serviceCollection.AddTransient<BuildingsViewModel>();
            serviceCollection.AddTransient<SharedViewModel>();
            serviceCollection.AddTransient<FavoritesViewModel>();
            serviceCollection.AddTransient<FloorsViewModel>();
            serviceCollection.AddTransient<SpacesViewModel>();
            serviceCollection.AddTransient<SpaceContentViewModel>();


            serviceCollection.AddTransient<LightsCalibrationViewModel>();
            serviceCollection.AddTransient<ResultsLightsCalibrationViewModel>();
            serviceCollection.AddTransient<CalibrationViewModelBase>();
            serviceCollection.AddTransient<ManualCalibrationViewModel>();
            serviceCollection.AddTransient<AutomaticCalibrationViewModel>();
            serviceCollection.AddTransient<CalibrationInstructionsViewModel>();
            serviceCollection.AddTransient<ReferenceViewModel>();
            serviceCollection.AddTransient<LightSettingsViewModel>();
            serviceCollection.AddTransient<MeasurementsViewModel>();
            serviceCollection.AddTransient<MeasurementsTakenViewModel>();
            serviceCollection.AddTransient<CalibrationDeviceFoundViewModel>();
            serviceCollection.AddTransient<FileNamePopinViewModel>();


            serviceCollection.AddTransient<BaesViewModel>();

            serviceCollection.AddTransient<InfoViewModel>();
            serviceCollection.AddTransient<BootloaderViewModel>();

            serviceCollection.AddTransient<CommunicationQualificationViewModel>();

            serviceCollection.AddTransient<StringViewModel>();
            serviceCollection.AddTransient<IPV4ViewModel>();
            serviceCollection.AddTransient<IPV6ViewModel>();
            serviceCollection.AddTransient<TimePickerViewModel>();
            serviceCollection.AddTransient<CodeSIMViewModel>();
            serviceCollection.AddTransient<UnuploadParametersViewModel>();
            serviceCollection.AddTransient<TutorielViewModel>();

            serviceCollection.AddTransient<SwitchViewModel>();

            serviceCollection.AddTransient<DirectAddressingViewModel>();
            serviceCollection.AddTransient<BlueToothPairingViewModel>();

            serviceCollection.AddTransient<SensorStatusViewModel>();
            serviceCollection.AddTransient<TimeSchedulerViewModel>();
            serviceCollection.AddTransient<EquipmentToolsViewModel>();

            serviceCollection.AddTransient<SelectAddressingViewModel>();
            serviceCollection.AddTransient<LoadAddressingFileViewModel>();
            serviceCollection.AddTransient<AddressingByListViewModel>();

            serviceCollection.AddTransient<HomeDaliViewModel>();
            serviceCollection.AddTransient<FoundDaliDeviceViewModel>();
            serviceCollection.AddTransient<MasterDaliHomeViewModel>();
            serviceCollection.AddTransient<SlaveDaliHomeViewModel>();
            serviceCollection.AddTransient<GroupDaliForSlaveViewModel>();
            serviceCollection.AddTransient<DaliGetMasterAdressViewModel>();
            serviceCollection.AddTransient<DaliSetMasterAdressViewModel>();
            serviceCollection.AddTransient<NewDaliInstallationViewModel>();
            serviceCollection.AddTransient<BeginInstallationViewModel>();
            serviceCollection.AddTransient<LaunchingLightingAddressingViewModel>();
            serviceCollection.AddTransient<GatewayManagementViewModel>();
            serviceCollection.AddTransient<VerificationDaliViewModel>();
            serviceCollection.AddTransient<VisualisationDaliViewModel>();

            // As with the rest of this list, these are resolved by concrete type. A view model
            // left out of this method makes Resolve return null for it.
            serviceCollection.AddTransient<LuxMeterViewModel>();
            serviceCollection.AddTransient<CPManualCalibrationViewModel>();
            serviceCollection.AddTransient<CPAutomaticCalibrationViewModel>();
            serviceCollection.AddTransient<CPMeasurementViewModel>();
        }
    }
}
