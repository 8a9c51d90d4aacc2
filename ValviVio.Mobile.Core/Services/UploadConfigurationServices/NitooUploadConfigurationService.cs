/*
 * Uploads changed parameters to a Nitoo product over BLE, one write per parameter, choosing an
 * EEPROM write, a three-byte time write or a 16-bit integer write by data type.
 * StartServiceForUpload switches the product laser on and Dispose switches it off, so the two
 * bracket the upload session. Verification reads each parameter back, or reuses the sent value for
 * fire-and-forget parameters, stores it through the equipment configuration service and reports
 * whether any parameter failed. Compliance compares the reference returned for the current variant
 * code with the expected product reference.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.Helper;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.Nitoo;
using ValviVio.Mobile.Services.Models.Frames;
using ValviVio.Mobile.Services.Services;
using ValviVio.Mobile.Services.Services.Ble;
using ValviVio.Mobile.Services.Services.EquipmentConfiguration;
using ValviVio.Mobile.Services.Services.TimeScheduler;

namespace ValviVio.Mobile.Core.Services.UploadConfigurationServices
{
    internal class NitooUploadConfigurationService : UploadConfigurationServiceBase
    {
        /// <summary>
        /// Converts a time-scheduling value into the hours, minutes and seconds sent to the device.
        /// </summary>
        private readonly ITimeSchedulerService _timeSchedulerService;

        public NitooUploadConfigurationService(IEquipmentConfigurationService equipment, IBleMessagingService bleMessagingService, INfcCommunicationService nfcCommunicationService, IResourceService resourceService, ITimeSchedulerService timeSchedulerService) : base(equipment, bleMessagingService, nfcCommunicationService, resourceService)
        {
            _timeSchedulerService = timeSchedulerService;
        }

        public override async Task StartServiceForUpload()
        {
            try
            {
                // A failure here is only written to the console; the upload goes on.
                await BleMessagingService.SendLaserMessage(Laser.LaserOn, false);
            }
            catch (Exception)
            {
                System.Console.WriteLine("Cannot send Laser message on");
            }
        }

        public override void Dispose()
        {
            // Dispose is synchronous, so the laser-off send is started but not awaited, and its
            // failures are not observed here.
            BleMessagingService.SendLaserMessage(Laser.LaserOff, false);
        }

        public override async Task SendChangedParameters(List<Parameter> changedParameters, IProgressionWatcher progressionWatcher)
        {
            // One step per parameter; the step is counted even when that parameter's write fails.
            progressionWatcher?.Setup(changedParameters.Count);
            foreach (Parameter s in changedParameters)
            {
                try
                {
                    if (s.DataType.Equals(DataType.DT_dictionary_plus))
                    {
                        // The write command and the EEPROM value come from two different
                        // ParameterHelper classes in two namespaces.
                        await BleMessagingService.WriteNitooParameterEeprom(ParameterHelper.MakeWriteCommand(s), ValviVio.Mobile.Services.Helpers.ParameterHelper.GetEepromValue(s));
                    }
                    else if (s.DataType.Equals(DataType.DT_time_scheduling))
                    {
                        // Value must parse as a DateTime; the scheduler's TimeSpan is sent as its
                        // hour, minute and second components, e.g. 07:30:15 gives the bytes {7,
                        // 30, 15}.
                        TimeSpan timeSpan = _timeSchedulerService.GetTimeScheduler(DateTime.Parse(s.Value));
                        await BleMessagingService.WriteNitooLongParameter(ParameterHelper.MakeWriteCommand(s), new[]
                        {
                            Convert.ToByte(timeSpan.Hours),
                            Convert.ToByte(timeSpan.Minutes),
                            Convert.ToByte(timeSpan.Seconds)
                        });
                    }
                    else
                    {
                        // Any other type must hold text that parses as a 16-bit integer, e.g.
                        // "1200"; anything else throws and is swallowed below.
                        await BleMessagingService.WriteNitooParameter(ParameterHelper.MakeWriteCommand(s), Int16.Parse(s.Value));
                    }
                }
                catch (Exception)
                {
                }
                // Write failures are swallowed, so a parameter that was not sent only shows up
                // when VerifyTransferCompleted reads it back.
                progressionWatcher?.OneStepCompleted();
            }
        }

        public override async Task<bool> VerifyTransferCompleted(List<Parameter> changedParameter, IProgressionWatcher progressionWatcher, Action<Parameter> onParameterChanged)
        {
            bool encounteredError = false;
            // Two steps per parameter, one after the read and one after the callback; a failing
            // parameter skips its remaining steps, so progress can stop short of the total.
            progressionWatcher?.Setup(changedParameter.Count * 2);
            foreach (Parameter param in changedParameter)
            {
                try
                {
                    // Built to decide whether the parameter is fire-and-forget and to tell the
                    // configuration service how to decode the reply.
                    NitooParameter nitooParam = new NitooParameter()
                    {
                        DataType = param.DataType.ToString(),
                        Name = param.Name,
                        Index = param.Index,
                        WriteCode = param.WriteCode
                    };
                    // If it is a fire and forget parameter
                    if (nitooParam.IsFireAndForget)
                    {
                        // Nothing is read from the device here; the parameter's own Value is
                        // wrapped as the content to store.
                        IReadableByteContent contentForFireAndForget = new FakeReadableByteContent(param.Value);
                        progressionWatcher?.OneStepCompleted();
                        EquipmentConfigurationService.TryReadAndAffectValue(nitooParam, contentForFireAndForget);
                    }
                    else
                    {
                        NitooMessage nitooMessage;
                        if (nitooParam.DataType.Equals("DT_dictionary_plus"))
                        {
                            // Dictionary-plus parameters, which are written to EEPROM, use a
                            // dedicated verify read that takes the whole parameter.
                            nitooMessage = await BleMessagingService.ReadNitooParameterEepromForVerify(param);
                        }
                        else
                        {
                            nitooMessage = await BleMessagingService.RequestNitooParameter(ParameterHelper.MakeReadCommand(param));
                        }
                        progressionWatcher?.OneStepCompleted();
                        // The payload is cast directly; a payload that is not readable content
                        // throws and marks the parameter as failed.
                        EquipmentConfigurationService.TryReadAndAffectValue(nitooParam, (IReadableByteContent)nitooMessage.Payload);
                    }
                    onParameterChanged.Invoke(param);
                    progressionWatcher?.OneStepCompleted();
                }
                catch (Exception e)
                {
                    // There is no retry here: the loop moves on to the next parameter, and the
                    // result is true if any one parameter failed.
                    encounteredError = true;
                    Console.WriteLine("Parameter " + param.Name + " not transfered " + e.ToString());
                }
            }

            return encounteredError;
        }

        protected override async Task<string> VerifyProductIsCompliant_Specific(bool isBulkMode)
        {
            // Without a variant code no reference can be requested, so the product is reported as
            // not compliant.
            if (!EquipmentConfigurationService.CurrentNitooVariantCode.HasValue) return ResourceService.GetTranslationFromKey("NotCompliantReferenceError");
            try
            {
                (string productId, string ecuVersion) = await BleMessagingService.RequestNitooReference(EquipmentConfigurationService.CurrentNitooVariantCode.Value);
                // Only the product id is compared; an empty string means compliant.
                return productId == EquipmentConfigurationService.CurrentProductReference ? string.Empty : ResourceService.GetTranslationFromKey("NotCompliantReferenceError");
            }
            catch (Exception)
            {
                // Any exception from the reference request is reported as an unknown device.
                return ResourceService.GetTranslationFromKey("UnkwonDevice");
            }
        }
    }

}
