using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using ValviVio.Mobile.Services.Services.Dali;
using Xunit;

namespace ValviVio.Tests
{
    /// <summary>
    /// The DALI jobs against a simulated master (type 0109, or 010D with one zone) or slave (010C): its gears by zone
    /// (1 windows, 2 corridor, 4 blackboard, 0 excluded), its groups and the master it sees.
    /// </summary>
    [Collection("gateway")]
    public class DaliJobTests
    {
        private static string Detector(int type, int role, string dali = "'gears':[1,2,4,2,0],'groups':[0,3],'master':[5,3]", string lights = "{}") =>
            "{'name':'Calberix-SIM','pin':'123456','firmware':'1.4.0','battery':3,'lights':" + lights + ",'product':{'key':2,'variant':2," +
            $"'nitoo':{{'31/256':{type},'31/259':261,'31/290':{role}}},'dali':{{{dali}}}}}}}";

        private static readonly string Master = Detector(0x0109, 0), Slave = Detector(0x010C, 1);

        /// <summary>
        /// Start, connect, open the menu's DALI and detect; returns the found-device screen.
        /// </summary>
        private static string Detect(string gateway)
        {
            App.Start(gateway);
            App.Do("tap Close");
            App.Do("tap Start the pairing");
            App.Do("pick GatewayFoundPage_GatewayListView 0");
            App.Do("tap Select a gateway");
            App.Do("pick MenuPage_MenuItemsList 2");
            return App.Do("tap Next");
        }

        /// <summary>
        /// The channel and DALI command of each frame sent to the detector, in hex.
        /// </summary>
        private static string[] Sent() => App.Gateway.Received.Where(f => f[2] == 2).Select(f => Convert.ToHexString(f, 7, f.Length - 7)).ToArray();

        private static JToken Dali => App.Gateway.State["product"]["dali"];

        [Fact]
        public void DetectShowsTheMasterWithItsZoneCountsOrTheSlave()
        {
            Assert.Contains("DALI master", Detect(Master));
            var dali = App.Resolve<IDaliService>();
            Assert.Equal((2, 1, 1), (dali.CountCorridor, dali.CountWindow, dali.CountBlackboard));
            Assert.Equal(new[] { "F0B0410200", "F0B0410100", "F0B0410400" }, Sent().Where(f => f.StartsWith("F0B041")));

            File.WriteAllText(Path.Combine(App.Home, "gateway.json"), Slave);
            Assert.Contains("DALI slave", App.Do("tap Detect again"));
            Assert.Contains("Set as master", App.Do("tap OK"));
            Assert.Equal(3, Sent().Count(f => f.StartsWith("F0B041")));
        }

        [Fact]
        public void CreatingAnInstallationPutsEachGearInAZone()
        {
            Detect(Master);
            App.Do("tap OK");
            App.Do("tap MasterDaliHomePage_CreateInstallationBtn");
            var screen = App.Do("tap Begin the installation");
            Assert.Contains("PreviousDetectorBtn\n1\n5\n", screen);
            Assert.Contains("ToWindowBtn\n1\n", screen);

            screen = App.Do("tap LaunchingLigthingPage_ToCorridorBtn");
            Assert.Contains("PreviousDetectorBtn\n2\n5\n", screen);
            Assert.Contains("ToCorridorBtn\n3\n", screen);
            Assert.Contains("ToWindowBtn\n0\n", screen);
            App.Do("tap LaunchingLigthingPage_ExcludeBtn");
            Assert.Contains("PreviousDetectorBtn\n2\n5\n", App.Do("tap LaunchingLigthingPage_PreviousDetectorBtn"));
            Assert.Equal(new[] { 2, 0, 4, 2, 0 }, Dali["gears"].Select(g => (int)g));

            Assert.Contains("Create a DALI installation", App.Do("tap Close"));
            Assert.Equal(new[] { "F0703A", "F0703D", "F0B03B0200", "F0703D", "F0B03CFFFF", "F0703D", "F0703E", "F07008" },
                Sent().Where(f => f.StartsWith("F0703") || f.StartsWith("F0B03") || f == "F07008"));
        }

        /// <summary>
        /// A one-zone master (010D) offers the windows zone alone, to put gears in and to verify.
        /// </summary>
        [Fact]
        public void OneZoneMasterInstallsAndVerifiesItsOnlyZone()
        {
            Assert.Contains("One-zone DALI master", Detect(Detector(0x010D, 0)));
            App.Do("tap OK");
            App.Do("tap MasterDaliHomePage_CreateInstallationBtn");
            var screen = App.Do("tap Begin the installation");
            Assert.DoesNotContain("ToCorridorBtn", screen);
            Assert.Contains("ToWindowBtn\n1\n", screen);

            App.Do("tap LaunchingLigthingPage_NextDetectorBtn");
            Assert.Contains("ToWindowBtn\n2\n", App.Do("tap LaunchingLigthingPage_ToWindowBtn"));
            Assert.Equal(new[] { 1, 1, 4, 2, 0 }, Dali["gears"].Select(g => (int)g));

            App.Do("tap Close");
            screen = App.Do("tap MasterDaliHomePage_VerificationDaliBtn");
            Assert.DoesNotContain("SendOnToCorridordBtn", screen);
            Assert.Contains("button 100% #VerificationDaliPage_SendInfoToWindowBtn", App.Do("tap VerificationDaliPage_SendOnToWindowBtn"));
            Assert.True((bool)App.Gateway.State["lights"]["241"]);
        }

        [Fact]
        public void VerifyingShowsEachZoneLevelAndSwitchesIt()
        {
            Detect(Detector(0x0109, 0, lights: "{'241':true}"));
            App.Do("tap OK");
            var screen = App.Do("tap MasterDaliHomePage_VerificationDaliBtn");
            Assert.Contains("SetCorridorBtn\n2\n", screen);
            Assert.Contains("button 0% #VerificationDaliPage_SendInfoToCorridorBtn", screen);
            Assert.Contains("button 100% #VerificationDaliPage_SendInfoToWindowBtn", screen);

            Assert.Contains("button 100% #VerificationDaliPage_SendInfoToCorridorBtn", App.Do("tap VerificationDaliPage_SendOnToCorridordBtn"));
            Assert.Contains("button 0% #VerificationDaliPage_SendInfoToWindowBtn", App.Do("tap VerificationDaliPage_SendOffToWindowBtn"));
            Assert.Contains("button 100% #VerificationDaliPage_SendInfoToCorridorBtn", App.Do("tap VerificationDaliPage_SendInfoToCorridorBtn"));
            Assert.Equal("{\"241\":false,\"242\":true}", App.Gateway.State["lights"].ToString(Newtonsoft.Json.Formatting.None));
            Assert.Equal(new[] { "F1700C", "F3700C", "F2700C", "F201", "F2700C", "F102", "F1700C", "F2700C" }, Sent().Where(f => f.Length <= 6 && !f.StartsWith("F0")));
        }

        [Fact]
        public void IdentifyingGearsAndLinkingASlaveToItsMaster()
        {
            Detect(Master);
            App.Do("tap OK");
            App.Do("tap MasterDaliHomePage_VisualDaliInstallationBtn");
            App.Do("tap Show the slaves");
            Assert.Contains("F0B0473C00", Sent());

            App.Do("back");
            App.Do("back");
            File.WriteAllText(Path.Combine(App.Home, "gateway.json"), Slave);
            App.Do("tap Next");
            App.Do("tap OK");
            var screen = App.Do("tap SlaveDaliPage_GroupBtn");
            Assert.Contains("[0] Group 0", screen);
            Assert.Contains("[1] Group 3", screen);
            App.Do("pick GroupDaliForSlavePage_GroupsList 1");
            App.Do("tap Show the master");
            App.Do("tap Leave the group");
            Assert.DoesNotContain("Group 3", App.Do("answer Yes"));

            App.Do("tap Join the group");
            App.Do("tap Get the address");
            Assert.Contains("The master address was sent.", App.Do("tap Create the group"));
            App.Do("answer OK");
            Assert.Equal(new[] { 0, 3 }, Dali["groups"].Select(g => (int)g));
            Assert.Equal(new[] { "F0B0482003000000", "F0F04D08000000", "F07043", "F0704B", "F0F046080000000500" },
                Sent().Where(f => f.StartsWith("F0B048") || f.StartsWith("F0F04") || f == "F07043" || f == "F0704B"));

            App.Do("tap Close");
            Assert.Contains("[1] Group 3", App.Do("tap SlaveDaliPage_GroupBtn"));
            App.Do("tap Leave all groups");
            App.Do("answer Yes");
            Assert.DoesNotContain("Group 0", App.Do("wait 2"));
            Assert.Empty(Dali["groups"]);
        }

        [Fact]
        public void SwitchingRoleAndErasingFromTheProductTools()
        {
            App.Start(Master);
            App.Do("tap Close");
            App.Do("tap Start the pairing");
            App.Do("pick GatewayFoundPage_GatewayListView 0");
            App.Do("tap Select a gateway");
            App.Do("tap New scan");
            App.Do("tap Tools");
            App.Do("tap DALI installation");
            App.Do("tap Next");
            App.Do("tap OK");

            App.Do("tap MasterDaliHomePage_DeleteDaliBtn");
            Assert.Contains("The DALI installation is deleted.", App.Do("answer Yes"));
            Assert.Empty(Dali["gears"]);
            App.Do("answer OK");

            App.Do("tap MasterDaliHomePage_SetAsSlaveBtn");
            Assert.Contains("The detector is now a slave.", App.Do("answer Yes"));
            Assert.Equal(1, (int)App.Gateway.State["product"]["nitoo"]["31/290"]);
            Assert.Contains("Set as master", App.Do("answer OK"));

            App.Do("tap SlaveDaliPage_SetAsMasterBtn");
            Assert.Contains("The detector is now the master.", App.Do("answer Yes"));
            Assert.Equal(0, (int)App.Gateway.State["product"]["nitoo"]["31/290"]);
            Assert.Contains("Create a DALI installation", App.Do("answer OK"));
            Assert.Equal(new[] { "F07049", "F0F10322010100", "F0F10322010000" }, Sent().Where(f => f == "F07049" || f.StartsWith("F0F10322")));
        }

        /// <summary>
        /// A master whose gears are not deleted and that sees no master, with no corridor unit.
        /// </summary>
        [Fact]
        public void WhatTheScreensShowWhenTheDetectorLacksAnAnswerOrAUnit()
        {
            Detect(Detector(0x0109, 1, "'gears':[1,4]"));
            App.Do("tap OK");
            App.Do("tap MasterDaliHomePage_VerificationDaliBtn");
            Assert.Contains("button -- #VerificationDaliPage_SendInfoToCorridorBtn", App.Do("tap VerificationDaliPage_SendOnToCorridordBtn"));

            App.Do("back");
            App.Do("tap MasterDaliHomePage_DeleteDaliBtn");
            App.Do("answer Yes");
            Assert.Contains("The DALI installation is deleted.", App.Do("wait 3"));
            Assert.Equal(new[] { "F07049", "F0704A", "F0B0410200" }, Sent().SkipWhile(f => f != "F07049").Take(3));

            App.Do("answer OK");
            App.Do("tap MasterDaliHomePage_VisualDaliInstallationBtn");
            App.Do("tap Associate the master and the slaves");
            App.Do("tap Get the address");
            Assert.Contains("The master address was not received.", App.Do("wait 2"));
        }
    }
}
