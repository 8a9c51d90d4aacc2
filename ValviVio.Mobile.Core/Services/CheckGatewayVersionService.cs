/*
 * Compares the firmware version reported by a gateway with the version written in the name of the
 * newest bin file that the file explorer service finds, and classifies the difference. Both
 * strings are parsed by the nested FirmwareVersion class into three integers: major, function and
 * revision. CompareFirmware compares these parts in that order and stops at the first one that
 * differs. A major difference gives a major upgrade or downgrade, and a function or revision
 * difference gives a minor one. If either string cannot be parsed, the result is
 * MajorDowndgradeDetected.
 */
using ValviVio.Mobile.Services.Services.FileExplorer;
using System;

namespace ValviVio.Mobile.Core.Services
{
    public class CheckGatewayVersionService : ICheckGatewayVersionService
    {
        private IFileExplorerService _fileExplorer;

        public CheckGatewayVersionService(IFileExplorerService fileExplorer)
        {
            _fileExplorer = fileExplorer;
        }

        /// <summary>
        /// SearchLastBinName is called on every comparison instead of being cached. Example:
        /// gateway "1.4.2" against "flash_1_5_0.bin" has equal majors and function 5 &gt; 4, so the
        /// result is MinorUpgradeDetected; against "flash_1_4_2.bin" it is SameVersionDetected.
        /// </summary>
        public FirmwareComparaisonResult CompareFirmware(string gatewayVersion)
        {
            var gatewayVersionNumber = FirmwareVersion.FromGatewayFirmware(gatewayVersion);

            var binFilename = _fileExplorer.SearchLastBinName();
            var binVersionNumber = FirmwareVersion.FromBinFileName(binFilename);

            // A null or empty bin name, or a version on either side that does not parse, is
            // reported as a major downgrade rather than as an error.
            if(gatewayVersionNumber == null || binVersionNumber == null)
            {
                return FirmwareComparaisonResult.MajorDowndgradeDetected;
            }

            if(binVersionNumber.MajorVersion < gatewayVersionNumber.MajorVersion)
            {
                return FirmwareComparaisonResult.MajorDowndgradeDetected;
            }
            else if(binVersionNumber.MajorVersion > gatewayVersionNumber.MajorVersion)
            {
                return FirmwareComparaisonResult.MajorUpgradeDetected;
            }
            else
            {
                if(binVersionNumber.FunctionVersion > gatewayVersionNumber.FunctionVersion)
                {
                    return FirmwareComparaisonResult.MinorUpgradeDetected;
                }
                else if(binVersionNumber.FunctionVersion < gatewayVersionNumber.FunctionVersion)
                {
                    return FirmwareComparaisonResult.MinorDowngradeDetected;
                }
                else
                {
                    // Revision differences give the same minor results as function differences;
                    // for example, 2.1.3 in the bin against 2.1.7 on the gateway gives
                    // MinorDowngradeDetected.
                    if(binVersionNumber.RevisionVersion > gatewayVersionNumber.RevisionVersion)
                    {
                        return FirmwareComparaisonResult.MinorUpgradeDetected;
                    }
                    else if(binVersionNumber.RevisionVersion < gatewayVersionNumber.RevisionVersion)
                    {
                        return FirmwareComparaisonResult.MinorDowngradeDetected;
                    }
                    else
                    {
                        return FirmwareComparaisonResult.SameVersionDetected;
                    }
                }
            }
        }

        /// <summary>
        /// Instances come only from the two factory methods, because the constructor is private.
        /// The factories return null instead of a half-built object, so the three properties are
        /// read only after the array holds three parsed values.
        /// </summary>
        private class FirmwareVersion
        {
            private int[] _versionParts;

            private FirmwareVersion()
            {
                
            }

            public int MajorVersion { get { return _versionParts[0]; } }
            public int FunctionVersion { get { return _versionParts[1]; } }
            public int RevisionVersion { get { return _versionParts[2]; } }

            public static FirmwareVersion FromBinFileName(string binFileName)
            {
                Console.WriteLine("Version bin " + binFileName);
                if(string.IsNullOrEmpty(binFileName))
                {
                    return null;
                }

                var firmwareVersion = new FirmwareVersion();

                // Every occurrence of "flash_" and ".bin" is removed, so "flash_1_5_0.bin" becomes
                // "1_5_0", which is then split on underscores.
                var nameOnlyNumbers = binFileName.Replace("flash_", string.Empty).Replace(".bin", string.Empty);

                if(firmwareVersion.TrySetUpVersionFromName(nameOnlyNumbers, '_'))
                {
                    return firmwareVersion;
                }

                return null;
            }

            /// <summary>
            /// Gateway versions are dot-separated, for example "1.4.2", and are split without any
            /// prefix being removed.
            /// </summary>
            public static FirmwareVersion FromGatewayFirmware(string gatewayFirmware)
            {
                Console.WriteLine("Version gateway " + gatewayFirmware);
                if(string.IsNullOrEmpty(gatewayFirmware))
                {
                    return null;
                }

                var firmwareVersion = new FirmwareVersion();

                if (firmwareVersion.TrySetUpVersionFromName(gatewayFirmware, '.'))
                {
                    return firmwareVersion;
                }

                return null;
            }

            private bool TrySetUpVersionFromName(string versionName, char separator)
            {
                var splittedNumbers = versionName.Split(separator);

                if (splittedNumbers.Length == 3)
                {
                    _versionParts = new int[3];

                    // Each part goes through int.TryParse with its default style, so surrounding
                    // spaces and a leading sign are accepted, while a part such as "1a" makes the
                    // method return false.
                    if (int.TryParse(splittedNumbers[0], out _versionParts[0])
                        && int.TryParse(splittedNumbers[1], out _versionParts[1])
                        && int.TryParse(splittedNumbers[2], out _versionParts[2]))
                    {
                        return true;
                    }

                }

                return false;
            }
        }

        public enum FirmwareComparaisonResult
        {
            MajorDowndgradeDetected,
            MinorDowngradeDetected,
            SameVersionDetected,
            MinorUpgradeDetected,
            MajorUpgradeDetected
        }
    }
}
