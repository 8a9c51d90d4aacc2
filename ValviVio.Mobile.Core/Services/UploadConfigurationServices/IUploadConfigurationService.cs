/*
 * Declares a disposable uploader of configuration parameters: a compliance check for bulk or
 * non-bulk mode returning a string, a startup step, sending changed parameters with progress
 * reporting, and verifying the transfer with a callback invoked per parameter.
 */
using ValviVio.Mobile.Services.Models.EquipmentConfiguration;
using ValviVio.Mobile.Services.Services;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ValviVio.Mobile.Core.Services.UploadConfigurationServices
{
    public interface IUploadConfigurationService : IDisposable
    {
        Task<string> VerifyProductIsCompliant(bool isBulkMode);
        Task StartServiceForUpload();
        Task SendChangedParameters(List<Parameter> changedParameter, IProgressionWatcher progressionWatcher);
        Task<bool> VerifyTransferCompleted(List<Parameter> changedParameter, IProgressionWatcher progressionWatcher, Action<Parameter> onParameterChanged);
    }
}
