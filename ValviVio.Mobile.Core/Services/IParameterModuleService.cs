/*
 * Maps an equipment configuration parameter to a view model Type.
 */
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using System;

namespace ValviVio.Mobile.Core.Services
{
    public interface IParameterModuleService
    {
        Type GetViewModel(Parameter parmeter);
    }
}
