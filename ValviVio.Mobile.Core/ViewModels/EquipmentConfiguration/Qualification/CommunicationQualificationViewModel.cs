/*
 * Runs repeated read, write and on/off test sequences on the configured parameter, over BLE for
 * the IR keys or through NFC, and logs the traffic to a text file. Each public command resets
 * FrameNb, sets IsBusy and calls CreateNameFile to clear the log. It then runs the loop for the
 * current ApplicationKey and calls SaveFile. The loops share the _both and _isWriting flags, which
 * wrapper methods set around a call to add a write or off step to each cycle. Meanwhile the BLE
 * service's send and receive events feed AddMessage, which records frames tagged with the current
 * FrameNb, parameter name and RSSI.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using ValviVio.Mobile.Core.Helpers;
using ValviVio.Mobile.Core.MultilingualResources;
using ValviVio.Mobile.Services.Helpers;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.Helper;
using ValviVio.Mobile.Services.Models.Frames;
using ValviVio.Mobile.Services.Models.Qualification;
using ValviVio.Mobile.Core.Services;
using ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration;
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.Services.Ble;
using ValviVio.Mobile.Services.Services.EquipmentConfiguration;
using NS.Common.Xamarin.Forms.Services.Dialog;
using NS.Common.Xamarin.Forms.Services.Navigation;
using NS.Common.Xamarin.Forms.ViewModels;
using Xamarin.Forms;
using IResourceService = ValviVio.Mobile.Services.Services.IResourceService;
using ParameterHelper = ValviVio.Mobile.Services.Models.EquipmentConfiguration.Helper.ParameterHelper;

namespace ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration.Qualification
{
    public class CommunicationQualificationViewModel : ViewModelBase
    {
        #region Fields

        private readonly IEquipmentConfigurationService _configuration;
        private readonly INavigationService _navigation;
        private readonly IDialogService _dialog;
        private readonly IBleMessagingService _bleMessaging;
        private readonly INfcCommunicationService _nfcCommunicationService;
        private readonly IPlatformSpecificService _specificService;
        private readonly IBleService _bleService;
        private readonly IResourceService _resourceService;
        private readonly bool _isOnOffMessage;
        private ParameterViewModel _parameter;
        private int _frameNb;
        /// <summary>
        /// Set by the ReadWrite and OnOff wrappers and cleared afterwards; while true, each cycle
        /// also writes or switches off.
        /// </summary>
        private bool _both;
        /// <summary>
        /// Set by the Write and WriteOff wrappers for the length of one loop; the loops treat it
        /// the same as _both.
        /// </summary>
        private bool _isWriting;
        /// <summary>
        /// Parameter value parsed as a short in LoadParameter, or 0 when it does not parse; used
        /// only as the Nitoo write value.
        /// </summary>
        private short _value;
        private List<QualificationMessage> _messages = new List<QualificationMessage>();
        private string _dataType;
        private string _unit;
        private string _name;
        private DateTime _createDate;
        private DateTime _startDate;
        private string _logIndication;
        /// <summary>
        /// Defaults are one cycle and a delay text of one second.
        /// </summary>
        private int _nbCycles = 1;
        private string _delayInSeconds = "1";

        #endregion

        public CommunicationQualificationViewModel(INavigationService navigationService,
            IEquipmentConfigurationService equipmentConfigurationService, IDialogService dialogService, IBleMessagingService bleMessaging, INfcCommunicationService nfcCommunicationService, IPlatformSpecificService specificService, IBleService bleService, IResourceService resourceService)
        {
            _configuration = equipmentConfigurationService;
            _navigation = navigationService;
            _dialog = dialogService;
            _bleMessaging = bleMessaging;
            _nfcCommunicationService = nfcCommunicationService;
            _specificService = specificService;
            _bleService = bleService;
            _logIndication = AppResources.LogInformation;
            _resourceService = resourceService;

            // Loads a Parameter with only its two texts set, so that Parameter and the cached name
            // fields are populated before OnNavigatedTo loads a real one.
            var parameter = new Parameter()
            {
                FrenchText = "French",
                EnglishText = "English"
            };
            LoadParameter(parameter);
            SendWriteInstrunctions = new Command(async () => { await Write(); });
            SendReadWrite = new Command(async () => { await ReadWrite(); });
            SendReadInstructions = new Command(async () => { await Read(); });
            SendWriteOn = new Command(async () => { await WriteOn(); });
            SendOnOff = new Command(async () => { await OnOff(); });
            SendWriteOff = new Command(async () => { await WriteOff(); });
            // Every frame the BLE service sends or receives while these handlers are attached goes
            // to AddMessage, including frames outside a run; CreateNameFile drops them when the
            // next run starts.
            _bleService.OnMessageSend += SendMessage;
            _bleService.OnMessageReceived += ReceivedMessage;
        }


        #region Properties

        public ParameterViewModel Parameter
        {
            get => _parameter;
            set => SetProperty(ref _parameter, value);
        }

        public int NbCycles
        {
            get => _nbCycles;
            set => SetProperty(ref _nbCycles, value);
        }

        public string DelayInSeconds
        {
            get => _delayInSeconds;
            set => SetProperty(ref _delayInSeconds, value);
        }

        public string LogIndication
        {
            get => _logIndication;
            set => SetProperty(ref _logIndication, value);
        }

        public int FrameNb { 
            get => _frameNb; 
            set => SetProperty(ref _frameNb, value); 
        }

        public Command SendWriteInstrunctions { get; set; }
        public Command SendReadInstructions { get; set; }
        public Command SendReadWrite { get; set; }
        public Command SendWriteOn { get; set; }
        public Command SendOnOff { get; set; }
        public Command SendWriteOff { get;  set; }

        #endregion
        #region Methods

        /// <summary>
        /// Clears the log and stamps both dates. SaveFile derives the file name from _createDate,
        /// so runs whose timestamps format identically share one file name.
        /// </summary>
        public void CreateNameFile()
        {
            _messages = new List<QualificationMessage>();
            _createDate = DateTime.Now;
            _startDate = DateTime.Now;
        }

        #endregion

        #region Overrides

        public override Task OnNavigatedTo(object navigationData)
        {
            // Prefers the first changed parameter. When GetCountChange reports none, it calls
            // again with true and loads the first result if there is one; otherwise the current
            // parameter stays.
            if (_configuration.GetCountChange(out var parameters) > 0)
            {
                LoadParameter(parameters.First());
            }
            else
            {
                _configuration.GetCountChange(out parameters, true);
                if (parameters.Count > 0)
                {
                    LoadParameter(parameters.First());
                }
            }

            return Task.FromResult(true);
        }

        #endregion

        #region Commands

        /// <summary>
        /// IR keys read then write in each cycle, and Nfc runs the same read-then-write loop as
        /// ReadWrite. Any other key runs no cycles, but a file with only Start and Stop lines is
        /// still saved.
        /// </summary>
        public async Task Write()
        {
            FrameNb = 0;
            IsBusy = true; 
            CreateNameFile();
            switch (_configuration.CurrentApplicationKey)
            {
                case ApplicationKey.IrNitoo:
                    await WriteNitoo();
                    break;
                case ApplicationKey.IrCP:
                    await WriteCp();
                    break;
                case ApplicationKey.Nfc:
                    await ReadWriteNfc();
                    break;
            }
            SaveFile();
            IsBusy = false;
        }

        public async Task ReadWrite()
        {
            FrameNb = 0;
            IsBusy = true;
            CreateNameFile();
            switch (_configuration.CurrentApplicationKey)
            {
                case ApplicationKey.IrNitoo:
                    await ReadWriteNitoo();
                    break;
                case ApplicationKey.IrCP:
                    await ReadWriteCp();
                    break;
                case ApplicationKey.Nfc:
                    await ReadWriteNfc();
                    break;
            }
            SaveFile();
            IsBusy = false;
        }

        /// <summary>
        /// Runs only for the two IR keys, and both use the Nitoo on/off calls; for any other key
        /// nothing is saved and IsBusy just flips.
        /// </summary>
        public async Task WriteOn()
        {
            FrameNb = 0;
            IsBusy = true;
            if (_configuration.CurrentApplicationKey == ApplicationKey.IrNitoo ||_configuration.CurrentApplicationKey == ApplicationKey.IrCP)
            {
                CreateNameFile();
                await WriteOnNitoo();
                SaveFile();
            }
            
            IsBusy = false;
        }

        public async Task OnOff()
        {
            FrameNb = 0;
            IsBusy = true;
            if (_configuration.CurrentApplicationKey == ApplicationKey.IrNitoo ||_configuration.CurrentApplicationKey == ApplicationKey.IrCP)
            {
                CreateNameFile();
                await WriteOnOff();
                SaveFile();
            }
            
            IsBusy = false;
        }

        public async Task WriteOff()
        {
            FrameNb = 0;
            IsBusy = true;
            if (_configuration.CurrentApplicationKey == ApplicationKey.IrNitoo ||_configuration.CurrentApplicationKey == ApplicationKey.IrCP)
            {
                CreateNameFile();
                await WriteOffNitoo();
                SaveFile();
            }
            
            IsBusy = false;
        }

        public async Task Read()
        {
            FrameNb = 0;
            IsBusy = true;
            CreateNameFile();
            switch (_configuration.CurrentApplicationKey)
            {
                case ApplicationKey.IrNitoo:
                    await ReadNitoo();
                    break;
                case ApplicationKey.IrCP:
                    await ReadCP();
                    break;
                case ApplicationKey.Nfc:
                    await ReadNfc();
                    break;
            }

            SaveFile();
            IsBusy = false;
        }

        #endregion


        #region Private

        private void SendMessage(object sender, byte[] rawMessage)
        {
            AddMessage(rawMessage);
        }

        private void ReceivedMessage(object sender, byte[] rawMessage)
        {
            AddMessage(rawMessage);
        }

        private void AddMessage(byte[] rawMessage)
        {
            // The first byte of the raw frame is dropped before parsing, while the full raw bytes
            // are stored with the record.
            var message = MessageFactory.Create(rawMessage.Skip(1).ToArray());
            // With this flag set, only CP frames with IR code 10 or 11 and Nitoo frames with
            // function 1 or 2 are logged.
            if (_isOnOffMessage)
            {
                if (message is CPMessage messageCp && (messageCp.Payload is CPPayload cpPayload && (cpPayload.IrCode == 10 || cpPayload.IrCode == 11)))
                {
                    _messages.Add(new QualificationMessage(message, Parameter.Parameter, FrameNb, _name,_bleService.Rssi,rawMessage));
                }
                if (message is NitooMessage messageNitoo && (messageNitoo.Payload is NitooPayload nitooPayload && (nitooPayload.Function == 1 || nitooPayload.Function == 2)))
                {
                    _messages.Add(new QualificationMessage(message, Parameter.Parameter, FrameNb, _name,_bleService.Rssi,rawMessage));
                }
            }
            else
            {
                // Otherwise CP frames whose ParameterValue1 is 0 are dropped, the remaining CP and
                // Nitoo frames are logged, and other message types are ignored.
                if (message is CPMessage messageCp1 && messageCp1.Payload is CPPayload cpPayload1)
                {
                    if (cpPayload1.ParameterValue1 == 0)
                    {
                        return;
                    }
                }
                if (message is CPMessage || message is NitooMessage)
                    _messages.Add(new QualificationMessage(message, Parameter.Parameter,  FrameNb, _name,_bleService.Rssi,rawMessage));
            }

        }

     
        /// <summary>
        /// Does nothing unless the parameter value parses as a short. Each cycle switches on and
        /// waits. When _both or _isWriting is set, it then switches off and waits again, except
        /// after the last cycle. A cycle that throws is not counted in FrameNb.
        /// </summary>
        private async Task WriteOnNitoo()
        {
            if (short.TryParse(_parameter.Parameter.Value, out var valueOn))
            {
                // The delay is in tenths of a second and is multiplied by 100 to get milliseconds:
                // "1.5" gives 15, so 1500 ms.
                var retard = ConvertStringDecimal(_delayInSeconds);
                for (var i = 0; i < _nbCycles; i++)
                {
                    FrameNb++;
                    try
                    {
                        await _bleMessaging.SetOnTest();
                        await Task.Delay(retard * 100);
                        if (_both || _isWriting)
                        {
                            await _bleMessaging.SetOffTest();
                            if (i < _nbCycles - 1)
                            {
                                await Task.Delay(retard * 100);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        FrameNb--;
                    }
                }                
            }
        }
        
        /// <summary>
        /// WriteOnOff and WriteOffNitoo both set a flag that adds the off step, so they send the
        /// same on-then-off sequence.
        /// </summary>
        private async Task WriteOnOff()
        {
            _both = true;
            await WriteOnNitoo();
            _both = false;
        }

        private async Task WriteOffNitoo()
        {
            _isWriting = true;
            await WriteOnNitoo();
            _isWriting = false;
        }
        
        /// <summary>
        /// Reuses the read loop with _isWriting set so each cycle reads then writes; the flag is
        /// cleared afterwards so later reads do not write.
        /// </summary>
        private async Task WriteNitoo()
        {
            _isWriting = true;
            await ReadNitoo();
            _isWriting = false;
            
        }
        
        private async Task WriteCp()
        {
            _isWriting = true;
            await ReadCP();
            _isWriting = false;
        }

        private async Task ReadWriteNfc()
        {
            _both = true;
            await ReadNfc();
            _both = false;
        }

        private async Task ReadWriteNitoo()
        {
            _both = true;
            await ReadNitoo();
            _both = false;
        }

        private async Task ReadWriteCp()
        {
            _both = true;
            await ReadCP();
            _both = false;
        }

        /// <summary>
        /// Each cycle requests the parameter with its read command and, when a flag is set, writes
        /// _value with its write command. Failed cycles decrement FrameNb. The delay runs only
        /// between cycles, so 3 cycles with "0.5" wait 500 ms twice.
        /// </summary>
        private async Task ReadNitoo()
        {
            for (var i = 0; i < _nbCycles; i++)
            {
                FrameNb++;
                try
                {
                    await _bleMessaging.RequestNitooParameter(ParameterHelper.MakeReadCommand(_parameter.Parameter));
                    if (_both || _isWriting)
                    {
                        await _bleMessaging.WriteNitooParameter(ParameterHelper.MakeWriteCommand(_parameter.Parameter), _value);
                    }
                }
                catch (Exception)
                {
                    FrameNb--;
                }

                if (i < _nbCycles - 1)
                {
                    await Task.Delay(ConvertStringDecimal(_delayInSeconds) * 100);
                }
            }
        }

        /// <summary>
        /// Unlike the Nitoo loop, a failed cycle keeps its FrameNb increment because the catch is
        /// empty.
        /// </summary>
        private async Task ReadCP()
        {
            for (var i = 0; i < _nbCycles; i++)
            {
                FrameNb++;
                try
                {
                    // TableIndex and ByteOffset are converted to bytes, so values above 255 throw
                    // and end that cycle.
                    await _bleMessaging.RequestCpParameter(Convert.ToByte(_parameter.Parameter.TableIndex), Convert.ToByte(_parameter.Parameter.ByteOffset));
                    if (_both || _isWriting)
                    {
                        // The write parses Value directly instead of using _value. The channel is
                        // parsed as hexadecimal after "0x" is removed, so "0x1A" gives 26.
                        await _bleMessaging.WriteCpParameter(byte.Parse(_parameter.Parameter.WriteCode), short.Parse(_parameter.Parameter.Value), Convert.ToByte(_parameter.Parameter.Channel.Replace("0x", string.Empty), 16));
                    }
                }
                catch (Exception)
                {
                }

                if (i < _nbCycles - 1)
                {
                    await Task.Delay(ConvertStringDecimal(_delayInSeconds) * 100);
                }
            }
        }

        private async Task ReadNfc()
        {
            // Returns before any cycle when StringToASCII8 gives null for the value, so FrameNb
            // stays 0.
            if (AsciiConverterHelper.StringToASCII8(_parameter.Parameter.Value) == null)
            {
                return;
            }

            for (var i = 0; i < _nbCycles; i++)
            {
                FrameNb++;
                try
                {
                    // Each cycle opens its own transaction, which is disposed at the end of the
                    // cycle. The write reuses it after UpdateClusterValue applies the parameter.
                    using (var transaction = await _nfcCommunicationService.StartNewTransaction())
                    {
                        // An unparseable start address leaves adress at 0, and block 0 is
                        // requested.
                        ushort.TryParse(_parameter.Parameter.StartBlocAddress, out var adress);
                        await _bleMessaging.RequestBlocNfc(adress);
                        if (_both || _isWriting)
                        {
                            _nfcCommunicationService.UpdateClusterValue(_parameter.Parameter);
                            await _nfcCommunicationService
                                .SendProductMemory(transaction, false, null);
                        }
                    }
                }
                catch (Exception)
                {
                    FrameNb--;
                }

                if (i < _nbCycles - 1)
                {
                    await Task.Delay(ConvertStringDecimal(_delayInSeconds) * 100);
                }
            }
        }
        
        /// <summary>
        /// Returns the string times ten as an int, or 0 on overflow or bad format. Parsing follows
        /// the current culture, and Convert.ToInt32 rounds halves to even: "0.25" gives 2.5, then
        /// 2, while "0.35" gives 3.5, then 4.
        /// </summary>
        private int ConvertStringDecimal(string stringVal)
        {
            decimal decVal = 0;
            int integerVal = 0;
            try
            {
                decVal = Convert.ToDecimal(stringVal);
                decVal *= 10;
                integerVal = Convert.ToInt32(decVal);
                Console.WriteLine("The string as a decimal is {0}.",decVal);
            }
            catch (OverflowException)
            {
                Console.WriteLine("The conversion from string to decimal overflowed.");
            }
            catch (FormatException)
            {
                Console.WriteLine("The string is not formatted as a decimal.");
            }
            catch (ArgumentNullException)
            {
                Console.WriteLine("The string is null.");
            }
            return integerVal;
        }

        /// <summary>
        /// Wraps the parameter and refreshes the cached value, data type, unit (null when Unit is
        /// null) and the localized name that AddMessage stamps on each record.
        /// </summary>
        private void LoadParameter(Parameter parameter)
        {
            Parameter = new ParameterViewModel(parameter, _navigation, _configuration, _dialog, _resourceService, _bleMessaging);
            short.TryParse(_parameter.Parameter.Value, out _value);
            _dataType = _parameter.Parameter.DataType.ToString();
            _unit = _parameter.Parameter.Unit?.ToString();
            _name = ConfigurationObjectHelper.GetInternalizationText(_parameter.Parameter);
        }

        private void SaveFile()
        {
            var content = new StringBuilder();
            // The date text, whose format follows the current culture, has its slashes, colons and
            // spaces replaced by underscores to form the file name.
            var filename = _createDate.ToString().Replace("/", "_").Replace(":", "_").Replace(" ", "_") + ".txt";
            content.Append("Nouveau document créé le " + _createDate.ToString() +
                           "\n #, Heure, Service, Source, Destination, Payload, DPT, Payload, Info, Value, Rssi \n");
            content.Append(_startDate.ToString() + " , Start \n");
            // Each record adds its own ToString text with no separator added here, and the Stop
            // line takes the time of saving.
            _messages.ForEach(d => content.Append(d.ToString()));
            
            content.Append(DateTime.Now.ToString()+" , Stop");
            // File.WriteAllText replaces any existing file of that name in DownloadFilesPath.
            File.WriteAllText(Path.Combine(_specificService.DownloadFilesPath, filename),content.ToString());
        }

        #endregion
    }
}
