/*
 * Builds NitooMessage objects for DALI operations. It looks up a fixed command byte sequence for
 * each DaliType, appends any caller data, and hands the result to SetCommandWithPayload. Create is
 * the only public entry point, and the tables below are built once, when the type is first used.
 */
using System.Collections.Generic;
using ValviVio.Mobile.Services.Enums;
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.Helpers;
using System.Linq;

namespace ValviVio.Mobile.Services.Models.Frames.Nitoo
{
    public static class DaliFactory
    {
        /// <summary>
        /// data defaults to null, and then the command bytes are used alone.
        /// </summary>
        public static NitooMessage Create(DaliType type, byte[] data = null)
        {
            return MakeBaseMessage(type,data);
        }

        private static NitooMessage MakeBaseMessage(DaliType type, byte[] data = null)
        {
            var message = new NitooMessage();
            // For a DaliType missing from EnumToBytes, TryGetValue leaves directPayload null.
            EnumToBytes.TryGetValue(type, out var directPayload);
            if (data != null)
            {
                // Caller data follows the command code, so QueryGroup with data {0x05} makes
                // directPayload 70 44 05.
                directPayload = directPayload.Concat(data).ToArray();
            }
            message.SetCommandWithPayload(directPayload);
            return message;


        }

        /// <summary>
        /// Static fields initialize in textual order, so these arrays must stay above EnumToBytes,
        /// or its entries would read them as null.
        /// </summary>
        private static readonly byte[] SetParameterCode = { 0xF1, 0x03 };
        private static readonly byte[] ReadParameterCode = { 0xB1, 0x04 };
        private static readonly byte[] QueryDeviceGroupCode = { 0x70, 0x44 };
        private static readonly byte[] MasterIdentifyCode = { 0xB0, 0x48, 0x20 };
        private static readonly byte[] ResetDeviceGroupCode = { 0xF0, 0x4D };
        private static readonly byte[] ResetDeviceAllGroupCode = { 0x70, 0x4A };
        private static readonly byte[] ControlSensorCreateGroup = { 0x70, 0x43 };
        private static readonly byte[] QueryDeviceShortAddress = { 0x70, 0x4B };
        private static readonly byte[] SetDeviceGroupNumber = { 0xF0, 0x46 };
        private static readonly byte[] DeleteControlGearCode = { 0x70, 0x49 };
        private static readonly byte[] DeleteControlMasterCode = { 0x70, 0x4A };
        private static readonly byte[] ControlGearCreateGroup = { 0x70, 0x3A };
        private static readonly byte[] QueryNextControlGear = { 0x70, 0x3D };
        private static readonly byte[] QueryPreviousControlGear = { 0x70, 0x3E };
        private static readonly byte[] QueryNBGear = { 0xB0, 0x41 };
        private static readonly byte[] IncludeControlGear = { 0xB0, 0x3B };
        private static readonly byte[] ExcludeControlGear = { 0xB0, 0x3C };
        private static readonly byte[] UnitDescriptionRequest = { 0x70, 0x0C };
        private static readonly byte[] RequestGroupIdentify = { 0xB0, 0x47 };
        private static readonly byte[] RequestCancelLearning = { 0x70, 0x08 };

        /// <summary>
        /// Most entries reference the shared arrays above. SetAsMaster and SetAsSlave are new
        /// arrays built from SetParameterCode plus four bytes, F1 03 22 01 00 00 and F1 03 22 01 01
        /// 00, which differ only in their fifth byte.
        /// </summary>
        private static readonly Dictionary<DaliType, byte[]> EnumToBytes = new Dictionary<DaliType, byte[]>
        {
            {DaliType.SetAsMaster, SetParameterCode.Concat(new byte[] { 0x22, 0x01, 0x00, 0x00 }).ToArray()},
            {DaliType.QueryGroup, QueryDeviceGroupCode},
            {DaliType.ViewGroupMaster, MasterIdentifyCode},
            {DaliType.ResetGroup, ResetDeviceGroupCode},
            {DaliType.ResetAllGroups , ResetDeviceAllGroupCode},
            {DaliType.CreateSensorGroup , ControlSensorCreateGroup},
            {DaliType.CreateGearGroup , ControlGearCreateGroup},
            {DaliType.QueryDeviceAddress , QueryDeviceShortAddress},
            {DaliType.SetDeviceGroupNumber , SetDeviceGroupNumber},
            {DaliType.SetAsSlave , SetParameterCode.Concat(new byte[] { 0x22, 0x01, 0x01, 0x00 }).ToArray()},
            {DaliType.DeleteAllGear, DeleteControlGearCode},
            {DaliType.DeleteAllMaster, DeleteControlMasterCode},
            {DaliType.QueryNextControl, QueryNextControlGear},
            {DaliType.QueryPreviousControl,QueryPreviousControlGear},
            {DaliType.QueryNBOfGear,QueryNBGear},
            {DaliType.IncludeGear,IncludeControlGear},
            {DaliType.ExcludeGear,ExcludeControlGear},
            {DaliType.RequestUnitDescription,UnitDescriptionRequest},
            {DaliType.GroupIdentify,RequestGroupIdentify},
            {DaliType.CancelLearning,RequestCancelLearning},

        };
    }
}
