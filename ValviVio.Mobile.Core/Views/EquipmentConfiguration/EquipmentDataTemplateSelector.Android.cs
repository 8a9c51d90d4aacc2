/*
 * Picks the Xamarin.Forms template for each row of an equipment configuration list, first by the
 * row's view model type and then, for parameter rows, by whether the parameter is settable and by
 * its data type. Title rows map straight to their templates. Parameter rows split into an editable
 * branch and a read-only branch. Any other item throws.
 */
using System;
using ValviVio.Mobile.Core.ViewModels.EquipmentConfiguration;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration.Helper;
using Xamarin.Forms;

namespace ValviVio.Mobile.Core.Views.EquipmentConfiguration
{
    public class EquipmentDataTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// Each template is a plain settable property with no check; an unassigned one is null and
        /// is handed back as null when chosen.
        /// </summary>
        public DataTemplate MainTitleTemplate { get; set; }
        public DataTemplate SecondaryTitleTemplate { get; set; }
        public DataTemplate ParameterTemplate { get; set; }
        public DataTemplate SwitchParameterTemplate { get; set; }
        public DataTemplate DisabledParameterTemplate { get; set; }
        public DataTemplate DisabledMultipleValuesTemplate { get; set; }
        public DataTemplate DisabledSwitchParameterTemplate { get; set; }
        public DataTemplate BaesTemplate { get; set; }
        

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is MainTitleViewModel)
            {
                return MainTitleTemplate;
            }
            else if (item is SecondaryTitleViewModel)
            {
                return SecondaryTitleTemplate;
            }
            else if (item is ParameterViewModel)
            {
                // The `is` check above guarantees this cast succeeds, so only the parameter's own
                // fields steer the choice from here.
                var param = (item as ParameterViewModel).Parameter;
                if (param.Settable)
                {
                    var datatype = param.DataType;
                    // Settable parameters whose data type has a numeric value of 0 through 12, or
                    // is DT_switch, are shown as switches. Reordering the DataType enum
                    // would change which types qualify.
                    if (((int)datatype >= 0 && (int)datatype <= 12) || datatype == DataType.DT_switch)
                    {
                        return SwitchParameterTemplate;
                    }
                    else if (datatype == DataType.WEBVIEW)
                    {
                        // A settable WEBVIEW parameter uses the same template as read-only CMDE
                        // and WEBVIEW parameters below.
                        return BaesTemplate;
                    }
                    else
                    {
                        // Any settable type not caught above, such as a type with numeric value 13
                        // that is not DT_switch or WEBVIEW, gets the editable template.
                        return ParameterTemplate;
                    }
                }
                else
                {
                    // Read-only branch: DT_switch is tested first, so it never reaches the battery
                    // or fallback checks.
                    var datatype = param.DataType;
                    if (datatype == DataType.DT_switch)
                    {
                        return DisabledSwitchParameterTemplate;
                    }
                    else if (datatype == DataType.DT_battery_infos)
                    {
						// A read-only battery information gets the multiple-values template only when
						// its value maps to a defined battery type. Otherwise it falls back to the
						// plain read-only template.
						var batteryType = ParameterHelper.GetBatteryType(param.Value);
						if (batteryType != Mobile.Services.Models.EquipmentConfiguration.Nitoo.BatteryType.Undefined)
						{
							return DisabledMultipleValuesTemplate;
						}
						else
						{
							return DisabledParameterTemplate;
						}
                       
                    }
					else if (datatype == DataType.CMDE || datatype == DataType.WEBVIEW)
					{
						return BaesTemplate;
					}
					else if (datatype == DataType.DT_32_bit_process_time)
					{
						// DT_32_bit_process_time and the final else both return the plain
						// read-only template.
						return DisabledParameterTemplate;
					}
                    else
                    {
                        return DisabledParameterTemplate;
                    }
                }
            }
            // Also reached for a null item, because `is` is false for null.
            throw new InvalidOperationException("No matching DataTemplate found.");
        }       
    }   
}
