/*
 * Declares a DALI service that holds the current product, master addresses, groups, gear position,
 * location, application key and reference as settable state. It exposes asynchronous commands for
 * master and slave roles, group membership, gear inclusion and navigation, identification, and
 * on/off switching of blackboard, window and corridor targets. Most commands report a bool
 * outcome, while the switching and identify commands return a plain Task.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using ValviVio.Mobile.Services.Dali;
using ValviVio.Mobile.Services.Enums;
using ValviVio.Mobile.Services.Enums.Dali;
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.CustomExceptions;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using Xamarin.Forms;

namespace ValviVio.Mobile.Services.Services.Dali
{
    public interface IDaliService
    {
        DaliProduct CurrentProduct { get; set; }

        /// <summary>
        /// Read-only counters named after the exclude, blackboard, window and corridor targets;
        /// callers can read them but not set them through this interface.
        /// </summary>
        int CountExclude { get; }
        int CountBlackboard { get; }
        int CountWindow { get; }
        int CountCorridor { get; }
        List<int> CurrentGroups { get; set; }
        /// <summary>
        /// The master short address and group address are each a single byte.
        /// </summary>
        byte CurrentMasterShortAddress { get; set; }
        byte CurrentMasterGroupAddress { get; set; }
        int CurrentNumGear { get; set; }
        int NbTotalGears { get; set; }
        DaliLocation CurrentDaliLocation { get; set; }
        ApplicationKey CurrentApplicationKey { get; set; }
        string CurrentProductReference { get; set; }
        
        Task<bool> AskGroups();
        Task<string> GetMasterCommunication();
        Task<bool> SetAsSlave();
        Task<bool> SetAsMaster();
        Task<bool> ViewGroupMaster(int group);
        Task<bool> ExcludeFromGroup(int group);
        Task<bool> ExcludeFromAllGroups();
        Task<bool> GetMasterAddress();
        Task<bool> AssociateSlaveToMaster();
        Task<bool> EraseDaliSystem();
        Task<bool> CreateInstallation();
        Task<bool> GetNextGear();
        Task<bool> GetPreviousGear();
        /// <summary>
        /// IncludeGear is the only gear command that takes a DaliLocation argument.
        /// </summary>
        Task<bool> IncludeGear(DaliLocation location);        
        Task StartIdentify();
        Task<bool> ExcludeGear();
        Task SendOnToBlackboard();
        Task SendOffToBlackboard();
        Task StopIdentify();
        Task SendOnToWindow();
        Task SendOffToWindow();

        Task SendOnToCorridor();
        Task SendOffToCorridor();
        /// <summary>
        /// Takes a channel byte and returns a byte result.
        /// </summary>
        Task<byte> SendUnitDescription(byte channel);
        /// <summary>
        /// Returns three bytes as a value tuple with unnamed elements.
        /// </summary>
        Task<(byte, byte, byte)> RequestDescritption();
        
        Task CancelLeraning();
    }
}
