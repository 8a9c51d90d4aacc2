/*
 * Runs light calibration of a CP device over BLE through the base class's messaging service, where
 * each step is a raw parameter write or read. TryLaunchCalibration sends a factory reset, waits,
 * turns manual override off and polls a status value until it reads zero. ReadDaylightSetPoint
 * reads the learned level into _learnLevel, which GetResult later grades and which failures reset
 * to 1000. SendCPCalibration writes the light level and auto-brightness, checking each by
 * read-back, then sends the override cancel that pairs with the override-off sent at launch.
 */
using System;
using System.Threading.Tasks;
using ValviVio.Mobile.Services.Enums;
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.Enums.LightsCalibration;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using ValviVio.Mobile.Services.Models.Frames;
using ValviVio.Mobile.Services.Models.Frames.Gateway;
using ValviVio.Mobile.Services.Services.Ble;
using ValviVio.Mobile.Services.Services.EquipmentConfiguration;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.CP;
using ValviVio.Mobile.Services.Enums.Frames.Sid;

namespace ValviVio.Mobile.Services.Services.LightCab
{
    public class CPCalibrationService : AbstractCalibrationService
    {
        private const int CPDelay = 3000;
        private const byte LearnLevelTableNumber = 11;
        private const byte LearnLevelByteOffset = 2;

        /// <summary>
        /// Each tuple holds, in order, the write code and channel passed to SendCPValue, then the
        /// table number and byte offset read back to verify the write.
        /// </summary>
        private readonly (byte, byte, byte, byte) _lightLevel = (4, 0xF0, 1, 43);
        private readonly (byte, byte, byte, byte) _autoBrightness = (0xFE, 0xF0, 1, 82);
        private const byte CalValueTableNumber = 1;
        private const byte CalValueByteOffset = 0x54;
        private const byte CalValueWriteCode = 0xCF;
        private const byte CalValueChannel = 0xF0;
        private readonly (string, string) _factoryResetCmd = ("0x21", "0x01");
        private readonly (string, string) _manualOverirrdeOffCmd = ("0x0B", "0x01");
        private readonly (string, string) _manualOverirrdeCancelCmd = ("0x0B", "0x00");
        private ushort _readedLightLevel;
        /// <summary>
        /// Learned level shared by ReadDaylightSetPoint, SendCPCalibration and GetResult; 1000 is
        /// the value every failure path restores, and it grades as TooMuch.
        /// </summary>
        private ushort _learnLevel = 1000;

        public CPCalibrationService(IBleMessagingService bleMessagingService, IResourceService resourceService, IEquipmentConfigurationService equipmentConfigurationService) : base(bleMessagingService, resourceService, equipmentConfigurationService)
        {
            CurrentApplicationKey = ApplicationKey.IrCP;
        }

        public override async Task<ushort> ReadDaylightSetPoint()
        {

            try
            {
                await Task.Delay(500);
                // Table 11 at byte offset 2 holds the learned level; an exception from the
                // request, the cast or the read falls through to the 1000 fallback below.
                var response = await BleMessagingService.RequestCpParameter(LearnLevelTableNumber, LearnLevelByteOffset);
                var frame = (CPPayload)response.Payload;
                frame.TryReadUshort(out _learnLevel, SerialServiceId.JobId);
            }
            catch
            {
                _learnLevel = 1000;
            }
            return _learnLevel;
        }

        /// <summary>
        /// Factory reset, a CPDelay (3 s) pause, then manual override off; a failure in either send
        /// jumps to the outer catch and yields false.
        /// </summary>
        public override async Task<bool> TryLaunchCalibration(AutomaticCalibrationMode automaticCalibrationMode)
        {
            try
            {
                await BleMessagingService.SendCommandMessage(
                    new CPProduct(),
                    new Models.EquipmentConfiguration.Parameter
                    {
                        Value = _factoryResetCmd.Item1,
                        DefaultValue = _factoryResetCmd.Item2
                    }
                    );
                await Task.Delay(CPDelay);
                await BleMessagingService.SendCommandMessage(
                    new CPProduct(),
                    new Models.EquipmentConfiguration.Parameter
                    {
                        Value = _manualOverirrdeOffCmd.Item1,
                        DefaultValue = _manualOverirrdeOffCmd.Item2
                    }
                    );
                // Polls table 11 at offset 1 at most three times and stops early once it reads 0;
                // resp starts at 1, so three failed requests leave it non-zero and the method
                // returns false.
                var ask = 3;
                ushort resp = 1;
                while (ask > 0 && resp != 0)
                {
                    try
                    {
                        var response = await BleMessagingService.RequestCpParameter(LearnLevelTableNumber, 1);
                        var frame = (CPPayload)response.Payload;
                        frame.TryReadUshort(out resp);
                    }
                    catch
                    {
                        // A failed request still uses up one of the three attempts.
                        Console.WriteLine("Re launch");
                    }
                    ask--;
                }
                return resp == 0;
            }
            catch
            {
                Console.WriteLine("No response on write CP");
            }
            return false;
        }

        /// <summary>
        /// Light on/off and product configuration send nothing to the device; each completes at
        /// once.
        /// </summary>
        public override async Task SendLightOffSettings() => await Task.FromResult(0);

        public override async Task<int> SendLightOnSettings()
        {
            return await Task.FromResult(0);
        }

        public override Task SetProductConfiguration()
        {
            return Task.FromResult(true);
        }

        /// <summary>
        /// 0x3E7 is 999, so the 1000 fallback and any level from 999 up grade as TooMuch, while a
        /// level such as 500 grades as Well.
        /// </summary>
        public override CalibrationResult GetResult()
        {
            if (_learnLevel >= 0x3E7)
                return CalibrationResult.TooMuch;
            return CalibrationResult.Well;
        }

        /// <summary>
        /// Light level is written first with the caller's value, then auto-brightness fixed at 30;
        /// if either fails verification, the override cancel is skipped, _learnLevel drops back to
        /// 1000, and the method still returns true.
        /// </summary>
        public async Task<bool> SendCPCalibration(short value)
        {
            try
            {
                await TryToSendValueWithVerification(_lightLevel, value);
                await TryToSendValueWithVerification(_autoBrightness, 30);
                await BleMessagingService.SendCommandMessage(
                    new CPProduct(),
                    new Models.EquipmentConfiguration.Parameter
                    {
                        Value = _manualOverirrdeCancelCmd.Item1,
                        DefaultValue = _manualOverirrdeCancelCmd.Item2
                    }
                    );
            }
            catch
            {
                _learnLevel = 1000;
            }
            return true;
        }

        /// <summary>
        /// Writes and reads back up to four times: ask runs 3, 2, 1, 0; a match sets it to -4 and
        /// the decrement makes it -5, ending the loop, while four mismatches leave -1, which
        /// throws. Every exception inside, including that one, is replaced by one generic
        /// exception.
        /// </summary>
        private async Task TryToSendValueWithVerification((byte, byte, byte, byte) parameter, short value)
        {
            try
            {
                var ask = 3;
                while (ask >= 0)
                {
                    await SendCPValue(parameter.Item1, value, parameter.Item2);

                    var ack = await BleMessagingService.RequestCpParameter(parameter.Item3, parameter.Item4);
                    var frame = (CPPayload)ack.Payload;


                    frame.TryReadUshort(out var resTest);
                    Console.WriteLine($"response:{resTest} askedvalue{value}");
                    if (resTest == value)
                        ask = -4;
                    ask -= 1;
                }

                if (ask == -1)
                {
                    throw new Exception($"Problem with parameter {parameter.Item1}");
                }
            }
            catch
            {
                throw new Exception("Parameter not correctly write");
            }
        }

        /// <summary>
        /// Single write with code 0xCF on channel 0xF0 and no read-back; since SendCPValue swallows
        /// errors, the returned task completes normally even when the write fails.
        /// </summary>
        public Task SendCalValue(short value)
        {
            return SendCPValue(CalValueWriteCode, value, CalValueChannel);
        }

        /// <summary>
        /// Errors from WriteCpParameter stop here, so TryToSendValueWithVerification detects a
        /// failed write only through its read-back.
        /// </summary>
        private async Task SendCPValue(byte writeCode, short value, byte channel)
        {
            try
            {
                await BleMessagingService.WriteCpParameter(writeCode, value, channel);
            }
            catch
            {

            }
        }




    }
}
