using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Timers;
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.Messages;
using Xamarin.Forms;
using Timer = System.Timers.Timer;

namespace ValviVio.Mobile.Services.Services.Battery
{
    using Battery = ValviVio.Mobile.Services.Enums.Frames.Battery;

    /// <summary>
    /// Service permettant de gérer la batterie
    /// </summary>
    public class BatteryService : IBatteryService, INotifyPropertyChanged
    {
        /// <summary>
        /// Service de communication BLE avec la gateway
        /// </summary>
        private readonly Ble.IBleMessagingService _bleMessagingService;

        private readonly IMessagingService _messagingService;

        /// <summary>
        /// Permet de stocker les ressources
        /// </summary>
        private readonly IResourceService _resourceService;

        /// <summary>
        /// Permet de stocker le temps de rafraichissement du niveau de batterie
        /// du gateway
        /// </summary>
        private const int Delay = 300000; // 5 minutes = 300000 milliseconds

        /// <summary>
        /// Permet de stocker le timer
        /// </summary>
        private Timer _timer;

        /// <summary>
        /// Constructeur permettant de créer une instance de BatteryService et
        /// initialise les services nécessaires
        /// </summary>
        /// <param name="bleMessagingService">Service de communication BLE</param>
        /// <param name="messagingService">Service de communication générale</param>
        /// <param name="resourceService">Service de ressources</param>
        public BatteryService(Ble.IBleMessagingService bleMessagingService, IMessagingService messagingService,
            IResourceService resourceService)
        {
            _bleMessagingService = bleMessagingService;
            _messagingService = messagingService;
            _resourceService = resourceService;

            // The timer is created here but not started, so nothing is polled until
            // StartBatteryService runs, and Timer is never null by then.
            RegisterTaskForGatewayBatteryLevel();
        }

        /// <summary>
        /// Permet de stocker le dernier niveau de batterie de la gateway
        /// </summary>
        public Battery LastGatewayBatteryLevel { get; set; }

        /// <summary>
        /// Permet de stocker le niveau de batterie (entre 0 et 1)
        /// </summary>
        public double BatteryLevel { get; set; }

        /// <summary>
        /// Permet de stocker la couleur associée à la batterie
        /// </summary>
        public Color BatteryColor { get; set; }

        /// <summary>
        /// Permet de stocker si on a réussi à récupérer la batterie
        /// </summary>
        public bool IsActive { get; set; }

        /// <summary>
        /// Permet de stocker le message d'infos du niveau de batterie
        /// </summary>
        public string BatteryTitle { get; set; }

        /// <summary>
        /// évènement utilisé par le PropertyChanged permettant de notifier le changement
        /// d'une propriété
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Permet de stocker le timer
        /// </summary>
        public Timer Timer { get; set; }

        /// <summary>
        /// Permet de démarrer le service de batterie
        /// </summary>
        public void StartBatteryService()
        {
            Timer.Start();
            // The timer's first tick comes only after Delay, so this call gives a reading right
            // away. This first request runs on the main thread. Timer ticks run on a thread-pool
            // thread, so PropertyChanged is raised there too.
            Device.BeginInvokeOnMainThread(async () => await RequestGatewayBatteryLevel());
        }

        /// <summary>
        /// Permet de récupérer le niveau de batterie de la gateway
        /// </summary>
        public async Task RequestGatewayBatteryLevel()
        {
            try
            {
                var gatewayBattery = await _bleMessagingService.RequestGatewayBatteryLevel();
                LastGatewayBatteryLevel = ((Models.Frames.GatewayBatteryPayload)gatewayBattery.Payload).BatteryLevel;

                // The message goes out before the gauge is updated, so subscribers get the level
                // even if a later step throws.
                _messagingService.Send(new GatewayBatteryLevelUpdateMessage
                {
                    GatewayBatteryLevel = LastGatewayBatteryLevel
                }, "GatewayBatteryLevelUpdate");

                // A value outside these four cases leaves BatteryLevel and BatteryColor at their
                // previous values, yet IsActive still becomes true.
                switch (LastGatewayBatteryLevel)
                {
                    case Battery.Empty:
                        // The gauge takes a fraction from 0 to 1, so Empty shows as a tenth of the
                        // gauge.
                        BatteryLevel = .1;
                        BatteryColor = Color.Red;
                        break;
                    case Battery.AlmostEmpty:
                        BatteryLevel = .3;
                        BatteryColor = Color.Red;
                        break;
                    case Battery.Correct:
                        BatteryLevel = .5;
                        BatteryColor = Color.Orange;
                        break;
                    case Battery.Charged:
                        BatteryLevel = 1;
                        BatteryColor = Color.Green;
                        break;
                }

                BatteryTitle = _resourceService.GetTranslationFromKey("GatewayBattery");
                IsActive = true;
                ProgressionChanged();
            }
            catch
            {
                await Task.FromResult(true);
                // On failure no message is sent. The level, colour and title keep their last
                // values, and only IsActive changes.
                IsActive = false;
                ProgressionChanged();
            }
        }

        /// <summary>
        /// Permet de créer une tâche planifiée de test du niveau de batterie de la gateway
        /// </summary>
        private void RegisterTaskForGatewayBatteryLevel()
        {
            _timer = new Timer
            {
                AutoReset = true,
                Interval = Delay
            };

            _timer.Elapsed += OnBatteryLevelTimerElapsed;
            Timer = _timer;
        }

        /// <summary>
        /// Methode appelé lorsque le timer est terminé
        /// il serra redémarré pour une soulicitation du niveau de batterie
        /// </summary>
        private async void OnBatteryLevelTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // RequestGatewayBatteryLevel catches every exception, so none escapes this async void
            // handler. The handler returns at its first await, so a slow request does not hold
            // back the next tick.
            await RequestGatewayBatteryLevel();
        }

        /// <summary>
        /// méthode permettant de mettre à jour le view model
        /// </summary>
        private void ProgressionChanged()
        {
            // The setters raise nothing, so the four properties must all be set before this is
            // called. All four notifications go to the same copied set of subscribers.
            var handler = PropertyChanged;
            handler?.Invoke(this, new PropertyChangedEventArgs(nameof(BatteryLevel)));
            handler?.Invoke(this, new PropertyChangedEventArgs(nameof(BatteryTitle)));
            handler?.Invoke(this, new PropertyChangedEventArgs(nameof(BatteryColor)));
            handler?.Invoke(this, new PropertyChangedEventArgs(nameof(IsActive)));
        }
    }
}
