/*
 * String keys for passing named parameters such as bulk-upload mode, file name and calibration
 * flags; each key's value equals its member name.
 */
namespace ValviVio.Mobile.Core.Constants
{
	public static class ParameterKey
	{
		public const string BulkUploadMode = "BulkUploadMode";
		public const string ContextSerialization = "ContextSerialization";
		public const string CompareConfiguration = "CompareConfiguration";
		public const string SaveAsConfiguration = "SaveAsConfiguration";
		public const string FileName = "FileName";
		public const string CalibrationProgression = "CalibrationProgression";
		public const string IsManualCalibration = "IsManualCalibration";
	}
}
