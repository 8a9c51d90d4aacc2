/*
 * Declares a Bluetooth LE service that writes a list of byte arrays to memory, given a length, and
 * exposes progress, stop and completion state as settable properties.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using ValviVio.Mobile.Services.Enums.Frames;
using ValviVio.Mobile.Services.Models.Ble;
using Plugin.BluetoothLE;
using ValviVio.Mobile.Services.Services.Ble.Tools;
using Xamarin.Forms;
using ValviVio.Mobile.Services.Services.Ble.CustomBle;

namespace ValviVio.Mobile.Services.Services.Ble.Bootloader {
    /// <summary>
    /// Inherits connection, sending and message events from IBleService, so every implementation is
    /// also a full BLE service.
    /// </summary>
    public interface IBootloaderService : IBleService {
        double Progress { get; set; }

        bool StopNotify { get; set; }

        bool IsFinished { get; set; }

        Task<bool> WriteMemoryAsync(List<byte[]> byteList, int length);
    }
}
