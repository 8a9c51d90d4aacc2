/*
 * Uploads changed configuration parameters to a CP product over BLE and then checks them.
 * StartServiceForUpload turns the laser on and Dispose turns it off. SendChangedParameters writes
 * each parameter and ignores write failures, leaving VerifyTransferCompleted to read each one
 * back, decode it through the equipment configuration service and report failures. Compliance
 * compares the reference reported by the product with the current product reference.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.CP;
using ValviVio.Mobile.Services.Models.Frames;
using ValviVio.Mobile.Services.Services;
using ValviVio.Mobile.Services.Services.Ble;
using ValviVio.Mobile.Services.Services.EquipmentConfiguration;

namespace ValviVio.Mobile.Core.Services.UploadConfigurationServices
{
    internal class CPUploadConfigurationService : UploadConfigurationServiceBase
    {
        public CPUploadConfigurationService(IEquipmentConfigurationService equipment, IBleMessagingService bleMessagingService, INfcCommunicationService nfcCommunicationService, IResourceService resourceService) : base(equipment, bleMessagingService, nfcCommunicationService, resourceService)
        {
        }


        public override async Task StartServiceForUpload()
        {
            try //Start laser for CP upload
            {
                // A failure is only logged, so the upload goes on without the laser.
                await BleMessagingService.SendLaserMessage(Laser.LaserOn, false);
            }
            catch(Exception)
            {
                Console.WriteLine("Cannot send Laser message on");
            }
        }

        public override void Dispose()
        {
            BleMessagingService.SendLaserMessage(Laser.LaserOff, false);
        }

        public override async Task SendChangedParameters(List<Parameter> changedParameters, IProgressionWatcher progressionWatcher)
        {
            // One progress step per parameter. The step is counted even when the write throws.
            progressionWatcher?.Setup(changedParameters.Count);
            foreach (var parameter in changedParameters)
            {
                try
                {
                    // The value must be a decimal number within short range (-32768 to 32767);
                    // otherwise parsing throws and the parameter is skipped.
                    var value = short.Parse(parameter.Value);
                    // The write code is parsed as a decimal byte. The channel is hex text: "0x1A"
                    // loses its prefix and parses in base 16 to 26.
                    await BleMessagingService.WriteCpParameter(byte.Parse(parameter.WriteCode), value, Convert.ToByte(parameter.Channel.Replace("0x", string.Empty), 16));
                }
                catch(Exception)
                {
                   //Do not add exception since response will be checked at the end
                }
                progressionWatcher?.OneStepCompleted();
            }
        }
        
        public override async Task<bool> VerifyTransferCompleted(List<Parameter> changedParameter, IProgressionWatcher progressionWatcher, Action<Parameter> onParameterChanged)
        {
            // Two steps per parameter: one after the read and one after the value is applied.
            progressionWatcher?.Setup(changedParameter.Count*2);

            var encounteredError = false;

            //Check response of parameter frame to insure everything went well
            foreach (var param in changedParameter)
            {
                try
                {
                    var cpMessage = await BleMessagingService.RequestCpParameter(Convert.ToByte(param.TableIndex), Convert.ToByte(param.ByteOffset));
                    progressionWatcher?.OneStepCompleted();
                    // The CPParameter carries the layout (data type, bit offset, bit width, max)
                    // that is used to decode the returned payload.
                    EquipmentConfigurationService.TryReadAndAffectValue(new CPParameter { DataType = param.DataType.ToString(), Name = param.Name, BitOffset = param.BitOffset, BitWidth = param.BitWidth, Max = param.Max}, (IReadableByteContent)cpMessage.Payload);
                    onParameterChanged.Invoke(param);
                    progressionWatcher?.OneStepCompleted();
                }
                catch (Exception ex)
                {
                    // One failed parameter does not stop checking the others.
                    encounteredError = true;
                    Console.WriteLine("Parameter "+param.Name+" not transfered " +ex.ToString());
                }
            }

            // True means at least one parameter could not be read back or decoded.
            return encounteredError;
        }
        

        protected override async Task<string> VerifyProductIsCompliant_Specific(bool isBulkMode)
        {
            try
            {
                var cpReference = await BleMessagingService.RequestCpReference();
                // An empty string means compliant. Any mismatch returns the translated error text
                // instead.
                return (cpReference == EquipmentConfigurationService.CurrentProductReference) ? string.Empty : ResourceService.GetTranslationFromKey("NotCompliantReferenceError");
            }
            catch (Exception)
            {
                // Any failure while requesting the reference is reported as an unreachable
                // product.
                return ResourceService.GetTranslationFromKey("UnreachableProduct");
            }
        }
    }
}
