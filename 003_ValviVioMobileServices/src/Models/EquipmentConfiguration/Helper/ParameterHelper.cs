using System;
using ValviVio.Mobile.Services.Models.Frames.Nitoo;

namespace ValviVio.Mobile.Services.Models.EquipmentConfiguration.Helper
{
    public static class ParameterHelper
    {
        /// <summary>
        /// Nitoo read command of a parameter: ReadCode in hex ("0x7901"), Index in decimal when set.
        /// </summary>
        public static NitooMessageParameter MakeReadCommand(this Parameter parameter)
        {
            return MakeCommand(parameter.ReadCode, parameter.Index);
        }

        /// <summary>
        /// Nitoo write command of a parameter: WriteCode in hex ("0xb903"), Index in decimal when set.
        /// </summary>
        public static NitooMessageParameter MakeWriteCommand(this Parameter parameter)
        {
            return MakeCommand(parameter.WriteCode, parameter.Index);
        }

        private static NitooMessageParameter MakeCommand(string code, string index)
        {
            var command = new NitooMessageParameter
            {
                FunctionAndCommandCode = Convert.ToUInt16(code, 16)
            };
            if (!string.IsNullOrEmpty(index))
            {
                command.Index = Int16.Parse(index);
            }
            return command;
        }
    }
}
