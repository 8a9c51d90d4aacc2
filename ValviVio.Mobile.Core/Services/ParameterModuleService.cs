/*
 * Maps a parameter's value to the view model type that should open for it, matching without regard
 * to case because the value is upper-cased before the lookup.
 */
using System;
using System.Collections.Generic;
using ValviVio.Mobile.Core.ViewModels;
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using NS.Common.Xamarin.Forms.ViewModels;
using ValviVio.Mobile.Core.ViewModels.LightsCalibrations;

namespace ValviVio.Mobile.Core.Services
{
    public class ParameterModuleService : IParameterModuleService
    {
        private Dictionary<string, Type> _dicModule = new Dictionary<string, Type>
        {
            { "CALIBRATION", typeof(LightsCalibrationViewModel)},
            { "DALI", typeof(HomeDaliViewModel) }
        };

        public Type GetViewModel(Parameter parmeter)
        {
            // An unknown value leaves viewModelType null, so "dali" yields HomeDaliViewModel and
            // "other" yields null.
            _dicModule.TryGetValue(parmeter.Value.ToUpper(), out var viewModelType);
            return viewModelType;
        }
    }
}
