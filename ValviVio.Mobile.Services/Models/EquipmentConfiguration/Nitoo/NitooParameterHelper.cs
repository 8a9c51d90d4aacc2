/*
 * Turns a NitooParameter's text fields into a NitooMessageParameter for a read request.
 */
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.EquipmentCluster;
using ValviVio.Mobile.Services.Models.Frames.Nitoo;
using System;

namespace ValviVio.Mobile.Services.Models.EquipmentConfiguration.Nitoo
{
    public static class NitooParameterHelper
    {
        /// <summary>
        /// Index is parsed as decimal Int16 only when it is non-empty; otherwise Index keeps its
        /// default. ReadCode is read as hexadecimal, so "1A" gives 26. Text that does not parse, or
        /// that is out of range, throws.
        /// </summary>
        public static NitooMessageParameter MakeReadCommand(this NitooParameter parameter)
        {
            if (!string.IsNullOrEmpty(parameter.Index))
            {
                return new NitooMessageParameter()
                {
                    Index = Int16.Parse(parameter.Index),
                    FunctionAndCommandCode = Convert.ToUInt16(parameter.ReadCode,16)
                };
            }
            else
            {
                return new NitooMessageParameter()
                {
                    FunctionAndCommandCode = Convert.ToUInt16(parameter.ReadCode,16)
                };
            }
        }
    }
}
