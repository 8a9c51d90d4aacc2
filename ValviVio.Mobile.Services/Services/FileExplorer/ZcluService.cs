/*
 * Unpacks an uploaded .zclu zip archive into a timestamped import folder under the file explorer's
 * root and copies its content into the explorer's current folder. Generate is the only way to
 * build an instance: it copies the stream to import.zclu and reads definition.json into
 * ArchiveDefinition, which the other members depend on. ExtractToFileExplorerCurrentFolder then
 * unzips beside that file, descends a number of directory levels chosen by the archive's file
 * level, and copies from there. Dispose deletes the whole import folder.
 */
using ValviVio.Mobile.Services.Models.FileExplorer;
using Newtonsoft.Json;
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;

namespace ValviVio.Mobile.Services.Services.FileExplorer
{
	public class ZcluService : IZcluService, IDisposable
	{
		private IFileExplorerService _fileExplorerService;
		private DirectoryInfo _archiveDirectory;
		private string _archivePath;

		private ZcluService(IFileExplorerService fileExplorerService)
		{
			_fileExplorerService = fileExplorerService;
		}

		#region IZcluService
		public ArchiveDefinition ArchiveDefinition { get; set; }

		public static ZcluService Generate(IFileExplorerService fileExplorerService, Stream zcluStream)
		{
			var service = new ZcluService(fileExplorerService);
			service.Initialize(zcluStream);

			return service;
		}

		public void Dispose()
		{
			if (_archiveDirectory.Exists)
			{
				_archiveDirectory.Delete(true);
			}
		}

		/// <summary>
		/// Extract the files to the current explorer folder
		/// </summary>
		public void ExtractToFileExplorerCurrentFolder()
		{
			ZipFile.ExtractToDirectory(_archivePath, _archiveDirectory.FullName);

			var directory = GetRightFolderFromArchive();
			DirectoryHelper.CopyTo(directory, _fileExplorerService.CurrentFolder, false);
		}

		public bool VerifyConfigurationDeepnessCompatibility(ConfigurationDeepness configurationDeepness)
		{
			// Compatible when no deepness is requested, when the archive's level equals the
			// requested one, or when the archive holds All. E.g. an archive at Floor with a
			// request for Building returns false.
			if (configurationDeepness.Equals(ConfigurationDeepness.None)
				|| ArchiveDefinition.FileLevel.Equals(configurationDeepness)
				|| ArchiveDefinition.FileLevel.Equals(ConfigurationDeepness.All))
			{
				return true;
			}

			return false;
		}
		#endregion

		#region private methods
		private static string ReadArchiveString(ZipArchiveEntry archive)
		{
			using (var archiveStream = archive.Open())
			using (var read = new StreamReader(archiveStream))
			{
				return read.ReadToEnd();
			}
		}

		/// <summary>
		/// Method used to get the right directory where CLUs are stored
		/// </summary>
		private DirectoryInfo GetRightFolderFromArchive()
		{
			//get the imports folder
			var archiveDirectory = _archiveDirectory;

			//loop to reach right directory for clus extraction
			var loopLevel = GetNbDirectoriesToSkip();
			// Each pass steps into the first subfolder returned; if a level has none, the loop
			// stays where it is. E.g. Floor descends three levels from the import folder, All
			// copies the import folder itself.
			for (var index = 0; index < loopLevel; index++)
			{
				var directories = archiveDirectory.GetDirectories();

				if (directories.Any())
				{
					archiveDirectory = directories[0];
				}
			}

			return archiveDirectory;
		}

		private int GetNbDirectoriesToSkip()
		{
			switch (ArchiveDefinition.FileLevel)
			{
				case ConfigurationDeepness.None:
					return 1;

				case ConfigurationDeepness.Site:
					return 1;

				case ConfigurationDeepness.Building:
					return 2;

				case ConfigurationDeepness.Floor:
					return 3;

				case ConfigurationDeepness.Space:
					return 4;

				case ConfigurationDeepness.All:
					return 0;

				default:
					throw new NotImplementedException("The configuration deepness is unknown");
			}
		}

		private void Initialize(Stream zcluStream)
		{
			//Create archive folder
			_archiveDirectory = _fileExplorerService.RootFolder.CreateSubdirectory("import_" + DateTime.Now.ToString("yyMMddHHmm"));

			//get archive path
			_archivePath = Path.Combine(_archiveDirectory.FullName, "import.zclu");

			// The zip is read from the same open stream just written, so definition.json must be
			// read before this block closes the file.
			using (var fileStream = File.Create(_archivePath))
			{
				//Copy file
				zcluStream.CopyTo(fileStream);

				//get a reference to zip archive
				var archive = new ZipArchive(fileStream);

				//get entry of definition file
				var definitionEntry = archive.GetEntry("definition.json");

				// Without definition.json, ArchiveDefinition stays null and later members that
				// read its FileLevel will throw.
				if (definitionEntry != null)
				{
					//read the json
					var archiveString = ReadArchiveString(definitionEntry);

					//deserialize it
					ArchiveDefinition = JsonConvert.DeserializeObject<ArchiveDefinition>(archiveString);
				}
			}
		}
		#endregion
	}
}
