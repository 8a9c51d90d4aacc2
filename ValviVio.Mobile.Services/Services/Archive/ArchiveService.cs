using System;
using System.IO;
using ICSharpCode.SharpZipLib.Core;
using ICSharpCode.SharpZipLib.GZip;
using ICSharpCode.SharpZipLib.Tar;
using ICSharpCode.SharpZipLib.Zip;

namespace ValviVio.Mobile.Services.Services.Archive
{
    public class ArchiveService : IArchiveService
    {
        public void ZipFolder(string toZipFolderName, string destFolder, string newZipName)
        {            
            var zipStream = new ZipOutputStream(File.Create($"{Path.Combine(destFolder, newZipName)}"));
            // Offset skips the root folder and its separator: "C:\\data" gives 8, so
            // "C:\\data\\a.txt" becomes "a.txt".
            int folderOffset = toZipFolderName.Length + (toZipFolderName.EndsWith("\\") ? 0 : 1);
            CompressFolder(toZipFolderName, zipStream, folderOffset);
            // Setting IsStreamOwner before Close makes closing the zip also close the FileStream.
            zipStream.IsStreamOwner = true;
            zipStream.Close();
        }

        // Handle CLU or archive only
        public void ExtractZip(string zipFileName, string destFolder, bool removeVersionFolder = false, bool isClu = false)
        {
            ZipFile zf = null;
            try
            {
                zf = new ZipFile(File.OpenRead(zipFileName));
                foreach (ZipEntry zipEntry in zf)
                {
                    if (!zipEntry.IsFile)
                    {
                        continue; // Ignore directories
                    }
                    string entryFileName = zipEntry.Name;

                    byte[] buffer = new byte[4096];     // 4K is optimum
                    Stream zipStream = zf.GetInputStream(zipEntry);

                    if (removeVersionFolder)
                    {
                        // Drops the first path segment, e.g. "v1/cfg/a.xml" becomes "cfg/a.xml";
                        // Replace removes every occurrence of that prefix, not only the leading
                        // one.
                        string[] sourceFilePathSplit = entryFileName.Split(Path.DirectorySeparatorChar);
                        entryFileName = entryFileName.Replace($"{sourceFilePathSplit[0]}{Path.DirectorySeparatorChar}", string.Empty);
                    }

                    String fullZipToPath = Path.Combine(destFolder, entryFileName);
                    // Entries whose resolved path leaves destFolder are skipped, so names with
                    // ".." cannot write outside it.
                    if (!IsInsideFolder(destFolder, fullZipToPath))
                    {
                        continue; // Ignore entries that would land outside the destination folder
                    }
                    string directoryName = Path.GetDirectoryName(fullZipToPath);
                    // Empty directory name means a root-level path; CreateDirectory would throw on
                    // it.
                    if (directoryName.Length > 0)
                        Directory.CreateDirectory(directoryName);

                    try
                    {
                        // Unzip file in buffered chunks. This is just as fast as unpacking
                        // to a buffer the full size of the file, but does not waste memory.
                        // The "using" will close the stream even if an exception occurs.
                        using (FileStream fs = File.Create(fullZipToPath))
                        {
                            StreamUtils.Copy(zipStream, fs, buffer);
                        }
                    }
                    catch (Exception e)
                    {
                        // A failed file write is logged and extraction moves on to the next entry.
                        Console.WriteLine(e);
                    }

                    // Runs for every file entry, even one whose write failed above.
                    DealCluArchive(zipFileName, isClu, entryFileName, fullZipToPath, directoryName);
                }
            }
            finally
            {
                if (zf != null)
                {
                    zf.IsStreamOwner = true; // Makes close also shut the underlying stream
                    zf.Close(); // Ensure we release resources
                }
            }
        }

        public void ExtractTar(string tarFileName, string destFolder)
        {
            // Expects a gzip-compressed tar; a plain tar fails in GZipInputStream.
            var inStream = File.OpenRead($"{tarFileName}");
            var gzipStream = new GZipInputStream(inStream);
            var tarArchive = TarArchive.CreateInputTarArchive(gzipStream);
            tarArchive.ExtractContents(destFolder);
            // Closing the archive before the streams lets it flush and release them in nesting
            // order.
            tarArchive.Close();

            gzipStream.Close();
            inStream.Close();
        }

        public void TarFolder(string toTarFolderName, string destFolder, string newTarName)
        {
            var outStream = File.Create($"{Path.Combine(destFolder, newTarName)}");
            var gzoStream = new GZipOutputStream(outStream);
            var tarArchive = TarArchive.CreateOutputTarArchive(gzoStream);

            // The RootPath must not end with a slash, otherwise it cuts off the first char of the file names
            tarArchive.RootPath = toTarFolderName.Replace('\\', Path.DirectorySeparatorChar);
            if (tarArchive.RootPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                tarArchive.RootPath = tarArchive.RootPath.Remove(tarArchive.RootPath.Length - 1);
            }

            AddDirectoryFilesToTar(tarArchive, toTarFolderName, true);

            // Closing the archive also closes the gzip and file streams it wraps, writing the gzip
            // trailer.
            tarArchive.Close();
        }

        private static bool IsInsideFolder(string folder, string path)
        {
            // An empty folder means the current directory; the trailing separator stops "C:\\out2"
            // matching base "C:\\out".
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                basePath += Path.DirectorySeparatorChar;
            }
            // Ordinal, case-sensitive comparison of full paths.
            return Path.GetFullPath(path).StartsWith(basePath, StringComparison.Ordinal);
        }

        /// <summary>
        /// Files of a folder are written before its subfolders, recursing depth-first with the same
        /// offset.
        /// </summary>
        private void CompressFolder(string path, ZipOutputStream zipStream, int folderOffset)
        {
            string[] files = Directory.GetFiles(path);

            foreach (string filename in files)
            {
                var fi = new FileInfo(filename);

                string entryName = filename.Substring(folderOffset); // Makes the name in zip based on the folder
                entryName = ZipEntry.CleanName(entryName); // Removes drive from name and fixes slash direction
                var newEntry = new ZipEntry(entryName);
                newEntry.DateTime = fi.LastWriteTime; // Note the zip format stores 2 second granularity

                // To permit the zip to be unpacked by built-in extractor in WinXP and Server2003, WinZip 8, Java, and other older code,
                // you need to do one of the following: Specify UseZip64.Off, or set the Size.
                // If the file may be bigger than 4GB, or you do not need WinXP built-in compatibility, you do not need either,
                // but the zip will be in Zip64 format which not all utilities can understand.
                newEntry.Size = fi.Length;

                zipStream.PutNextEntry(newEntry);

                // Zip the file in buffered chunks
                // the "using" will close the stream even if an exception occurs
                var buffer = new byte[4096];
                using (FileStream streamReader = File.OpenRead(filename))
                {
                    StreamUtils.Copy(streamReader, zipStream, buffer);
                }
                // Each entry must be closed before the next PutNextEntry.
                zipStream.CloseEntry();
            }

            string[] folders = Directory.GetDirectories(path);
            foreach (string folder in folders)
            {
                CompressFolder(folder, zipStream, folderOffset);
            }
        }

        private void AddDirectoryFilesToTar(TarArchive tarArchive, string sourceDirectory, bool recurse)
        {
            // Write an entry for the directory itself.
            // Recursion is false here because the directory's files are added individually.
            TarEntry tarEntry = TarEntry.CreateEntryFromFile(sourceDirectory);
            // Recursion off for the directory entry, because files and subfolders are added
            // explicitly below.
            tarArchive.WriteEntry(tarEntry, false);

            // Write each file to the tar.
            string[] filenames = Directory.GetFiles(sourceDirectory);
            foreach (string filename in filenames)
            {
                tarEntry = TarEntry.CreateEntryFromFile(filename);
                // Recursion flag has no effect for a file entry.
                tarArchive.WriteEntry(tarEntry, true);
            }

            if (recurse)
            {
                string[] directories = Directory.GetDirectories(sourceDirectory);
                foreach (string directory in directories)
                {
                    AddDirectoryFilesToTar(tarArchive, directory, recurse);
                }
            }
        }

        /// <summary>
        /// Only names containing .clu, .zclu or .mclu are handled; others are left as extracted.
        /// </summary>
        private void DealCluArchive(string zipFileName, bool isClu, string entryFileName, string fullZipToPath, string directoryName)
        {
            if (!entryFileName.Contains(".clu") && !entryFileName.Contains(".zclu") && !entryFileName.Contains(".mclu"))
            {
                return;
            }
            // From an outer archive, a nested CLU file is unpacked next to itself with isClu true,
            // so it nests one level only.
            if (!isClu)
            {
                try
                {
                    Console.WriteLine(entryFileName);
                    ExtractZip(fullZipToPath, directoryName, false, true);
                }
                catch (Exception)
                {
                    Console.WriteLine("Unexpected .clu, .zclu format. This file is not an archive, the content has been successfully copied anyway.");
                }
            }
            // When extracting a CLU itself, the CLU file is deleted after each matching entry; zf
            // holds it open, so deletion may fail and is only logged.
            if (isClu)
            {
                try
                {
                    File.Delete(zipFileName);
                }
                catch (Exception)
                {
                    Console.WriteLine("Unexpected .clu, .zclu format. This file is not an archive, the content has been successfully copied anyway.");
                }
            }
        }
    }
}
