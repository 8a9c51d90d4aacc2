using System;
using System.IO;
using System.Linq;
using ValviVio.Mobile.Services.Enums;
using ValviVio.Mobile.Services.Services.LightCab;
using Xunit;

namespace ValviVio.Tests
{
    /// <summary>
    /// Light-sensor calibration: a Nitoo sensor whose setpoint (index 25) is 60 × 5
    /// lux, and a CP sensor whose table 11 reads 0 at offset 1 (settled) and a learn level of 512
    /// at offset 2.
    /// </summary>
    [Collection("gateway")]
    public class CalibrationJobTests
    {
        private const string Nitoo = "{'name':'Calberix-SIM','pin':'123456','battery':2,'lux':300,'product':{'key':2,'variant':1,'reference':'0A1B2C120000','nitoo':{'31/25':60}}}";
        private const string Cp = "{'name':'Calberix-SIM','pin':'123456','battery':2,'lux':300,'product':{'key':4,'cp':{'tables':{'0':'1401 0201','11':'00000002'},'writes':{'4':[1,43],'254':[1,82],'207':[1,84]}}}}";

        [Fact]
        public void AutomaticCalibrationWritesTheGatewayLuxAndRatesTheSetpoint()
        {
            // Nitoo, from the menu: lights off at 300 lux, written as 300 / 5.
            Connect(Nitoo);
            App.Do("pick MenuPage_MenuItemsList 0");
            App.Do("tap Automatic calibration");
            Assert.Contains("Light sensor", App.Do("tap Next"));
            App.Do("tap OK");
            App.Do("tap Next");
            Assert.Contains("300", App.Do("tap Next"));
            Assert.Equal(60, (int)App.Gateway.State["product"]["nitoo"]["31/27"]);
            // The lights are on: the gateway now reads 800 lux.
            File.WriteAllText(Path.Combine(App.Home, "gateway.json"), Nitoo.Replace("300", "800"));
            App.Do("tap OK");
            Assert.Contains("800", App.Do("tap Next"));
            Assert.Equal(160, (int)App.Gateway.State["product"]["nitoo"]["31/27"]);
            Assert.Contains("Well_Calibrated.png", App.Do("tap See the results"));

            // CP, from its Tools button: the gateway's 300 lux as calibration value, then the typed 320.
            FromTools(Cp, "Automatic calibration");
            App.Do("tap Next");
            App.Do("tap Next");
            App.Do("wait 4");
            App.Do("tap Next");
            App.Do("wait 2");
            App.Do("type entry1 320");
            Assert.Contains("Well_Calibrated.png", App.Do("tap Next"));
            // Factory reset, override off, then the override cancelled at the end.
            var commands = App.Gateway.Received.Where(f => f[2] == 4).Select(f => Convert.ToHexString(f, 5, 4)).Where(c => c.StartsWith("65A1") || c.StartsWith("658B"));
            Assert.Equal(new[] { "65A101F0", "658B01F0", "658B00F0" }, commands);
            Assert.Equal((300, 320, 30), (CpValue(84), CpValue(43), CpValue(82)));
        }

        [Fact]
        public void ManualCalibrationWritesTheAveragesAndRefusesAWrongReading()
        {
            FromTools(Nitoo, "Manual calibration");
            App.Do("tap Next");
            App.Do("tap OK");
            App.Do("type entry1 200");
            Assert.Contains("toast: The value must be between 0 and 327675", App.Do("type entry2 abc"));
            Assert.Contains("210", App.Do("type entry3 221"));
            App.Do("tap Next");
            App.Do("tap Next");
            Assert.Equal(42, (int)App.Gateway.State["product"]["nitoo"]["31/27"]);
            App.Do("type entry1 700");
            App.Do("type entry2 724");
            App.Do("tap Next");
            Assert.Contains("image: check.png\nLights off measurement\n710", App.Do("tap Next"));
            Assert.Equal(142, (int)App.Gateway.State["product"]["nitoo"]["31/27"]);
            Assert.Contains("Well_Calibrated.png", App.Do("tap See the results"));

            FromTools(Cp, "Manual calibration");
            App.Do("tap Next");
            App.Do("tap Next");
            App.Do("wait 4");
            App.Do("type entry1 300");
            App.Do("type entry2 310");
            App.Do("tap Next");
            App.Do("wait 2");
            Assert.Equal(305, CpValue(84));
            Assert.Contains("entry1: \"\"", App.Do("type entry1 3x0"));
            App.Do("type entry1 320");
            Assert.Contains("Well_Calibrated.png", App.Do("tap Next"));
            Assert.Equal(320, CpValue(43));
        }

        /// <summary>
        /// A learn level of 999 or more ends the CP calibration at once, before any value is sent.
        /// </summary>
        [Fact]
        public void CpLearnLevelOutOfRangeEndsAtTooMuch()
        {
            FromTools(Cp.Replace("00000002", "00000004"), "Automatic calibration");
            App.Do("tap Next");
            App.Do("tap Next");
            App.Do("wait 4");
            App.Do("tap Next");
            Assert.Contains("There is too much light.", App.Do("wait 2"));
            Assert.Null(App.Gateway.State["product"]["cp"]["tables"]["1"]);
        }

        /// <summary>
        /// Nitoo: the read-back level more than 20 % off the lights-on measure fails; otherwise the
        /// setpoint is rated against the lights' share (on − off = 400 here): over 1.5 times is not
        /// enough, under 0.2 times too much.
        /// </summary>
        [Theory]
        [InlineData(480, 300, CalibrationResult.Failed)]
        [InlineData(500, 601, CalibrationResult.NotEnough)]
        [InlineData(500, 600, CalibrationResult.Well)]
        [InlineData(600, 80, CalibrationResult.Well)]
        [InlineData(600, 79, CalibrationResult.TooMuch)]
        public void NitooResultRatesTheSetpointAgainstTheLightsShare(int readBack, int setpoint, CalibrationResult result)
        {
            var service = new NitooCalibrationService(null, null, null)
            {
                LightOffMeasure = 200, LightOnMeasure = 600, LastLuminosityLevel = readBack, Daylightsetpoint = (ushort)setpoint
            };
            Assert.Equal(result, service.GetResult());
        }

        private static void Connect(string gateway)
        {
            App.Start(gateway);
            App.Do("tap Close");
            App.Do("tap Start the pairing");
            App.Do("pick GatewayFoundPage_GatewayListView 0");
            App.Do("tap Select a gateway");
        }

        /// <summary>
        /// The product scanned, then its Tools button and the calibration tool.
        /// </summary>
        private static void FromTools(string gateway, string mode)
        {
            Connect(gateway);
            App.Do("tap New scan");
            App.Do("tap Tools");
            App.Do("tap Light calibration");
            App.Do("tap " + mode);
        }

        private static int CpValue(int offset)
        {
            var table = Convert.FromHexString((string)App.Gateway.State["product"]["cp"]["tables"]["1"]);
            return table[offset] | table[offset + 1] << 8;
        }
    }
}
