using System;
using System.IO;
using System.IO.Compression;

namespace ValviVio.Mobile.Services.Services.FileExplorer
{
	/*
	 * This class manage the access to zip or zclu archive
	 */
	public class ZipExplorer : IDisposable
	{
		private IFileExplorerService _fileExplorerService;
		private FileInfo _archive;
		private string _folderName = string.Empty;

		public ZipExplorer(IFileExplorerService fileExplorerService, FileInfo archive)
		{
			_fileExplorerService = fileExplorerService;
			_archive = archive;
		}

		/// <summary>
		/// Get file from the archive
		/// </summary>
		/// <param name="args">args[0] = file to search, args[i] = file pre folder </param>
		public FileInfo GetFileFromArchive(params string[] args)
		{
			if (_archive == null)
			{
				return null;
			}

			// Extraction happens on the first lookup only; later calls reuse the same folder.
			var archiveFolder = GetArchiveFolderName();

			return _fileExplorerService.SearchFileInSubfolder(archiveFolder, args);
		}

		public void Dispose()
		{
			// Nothing was extracted when the folder name is still empty, so there is nothing to
			// delete.
			if (!string.IsNullOrEmpty(_folderName))
			{
				_fileExplorerService.DeleteFolder(new DirectoryInfo(GetFullPath()));
			}
		}

		//get specific folder of archive
		private string GetArchiveFolderName()
		{
			//extract only if necessary
			if (string.IsNullOrEmpty(_folderName))
			{
				//set a folder uid for the archive
				_folderName = DateTime.Now.ToString("MM_dd_yy_H_mm_ss");

				//extract
				ZipFile.ExtractToDirectory(_archive.FullName, GetFullPath());
			}

			return _folderName;
		}

		private string GetFullPath()
		{
			return Path.Combine(_fileExplorerService.RootFolder.ToString(), _folderName);
		}
	}
}
