/*
 * Constants for the app's file extensions, embedded version strings and a file or folder name
 * pattern.
 */
namespace ValviVio.Mobile.Services.Constants
{
    public static class Configurations
    {
        public const string FileExtension = ".clu";
        public const string MacroExtension = ".mclu";
        public const string ArchiveExtension = ".zclu";
        public const string BaesExtension = ".bclu";
        public const string EmbeddedSmartToolVersion = "1.0.12";
        public const string CurrentAppDBVersion = "1.0.12";
        /// <summary>
        /// The * lets an empty name match; slashes and hyphens never do.
        /// </summary>
        public const string RegexFileFolder = @"^[a-zA-Z0-9 _éèêàâÉÈÊÀÂ.]*$";
    }
}
