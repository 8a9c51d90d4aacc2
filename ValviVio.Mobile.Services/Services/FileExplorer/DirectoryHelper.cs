using System;
using System.IO;
using System.Linq;

namespace ValviVio.Mobile.Services.Services.FileExplorer
{
    internal static class DirectoryHelper
    {
        public static void CopyTo(this DirectoryInfo source, DirectoryInfo target, bool merge = false)
        {
            // CreateDirectory also builds any missing parent folders.
            if (!target.Exists)
            {
                Console.WriteLine("Creating folder " + target.FullName);
                Directory.CreateDirectory(target.FullName);
            }

            // Copy each file into it's new directory.
            foreach (var fileInfo in source.GetFiles())
            {
                // Without merge, a clashing file gets a numbered name such as "a(1).txt", so
                // nothing is overwritten; with merge, the existing file is replaced.
                var name = merge ? fileInfo.Name : target.GetNonExistingFileName(fileInfo.Name);
                fileInfo.CopyTo(Path.Combine(target.FullName, name), true);
            }

            // Copy each subdirectory using recursion.
            foreach (var subdirectory in source.GetDirectories())
            {
                // Nested levels are copied with the same merge setting as the top level.
                var name = merge ? subdirectory.Name : target.GetNonExistingSubdirectoryName(subdirectory.Name);
                var nextTargetSubDirectory = target.CreateSubdirectory(name);
                subdirectory.CopyTo(nextTargetSubDirectory, merge);
            }
        }

        private static string GetNonExistingSubdirectoryName(this DirectoryInfo directory, string subdirectoryName)
        {
            var nonExistingName = subdirectoryName;

            int nbTry = 1;
            // Counter grows until no sibling has the name: "x", "x(1)", "x(2)"; the folder is
            // listed again on every try.
            while (directory.GetDirectories().ToList().Exists(d => d.Name == nonExistingName))
            {
                nonExistingName = $"{subdirectoryName}({nbTry})";
                nbTry++;
            }

            return nonExistingName;
        }

        private static string GetNonExistingFileName(this DirectoryInfo directory, string fileName)
        {
            var nonExistingName = fileName;

            int nbTry = 1;
            while (directory.GetFiles().ToList().Exists(d => d.Name == nonExistingName))
            {
                // The suffix goes before the extension, so "a.txt" becomes "a(1).txt".
                nonExistingName = $"{Path.GetFileNameWithoutExtension(fileName)}({nbTry}){Path.GetExtension(fileName)}";
                nbTry++;
            }

            return nonExistingName;
        }
    }
}
