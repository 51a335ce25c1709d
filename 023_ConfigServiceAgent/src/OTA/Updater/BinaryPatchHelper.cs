/*
 * Applies binary diff patches from a patch folder onto a base folder and writes the results back
 * into the patch folder. Apply turns any exception into false. ApplyPatch matches files by
 * relative path and patches only those present in both trees.
 */
using BsDiff;
using Evritra.VantageService.Utilities;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ConfigServiceAgent.OTA.Updater
{
    public class BinaryPatchHelper
    {
        public static bool Apply(string sourceDir, string patchDir)
        {
            try
            {
                // The patch folder is also the output, so each patch file is replaced by its
                // patched result, and files with no base counterpart are left as they are. After a
                // failure, files already patched stay patched.
                ApplyPatch(sourceDir, patchDir, patchDir);
                return true;
            }
            catch (Exception e)
            {
                LogUtil.Logger.Warn(e.Message);
            }
            return false;
        }

        private static void ApplyPatch(string baseDir, string patchDir, string outDir)
        {
            var files = EnumerateFileRelativePaths(baseDir).ToHashSet();

            foreach (var relativePath in EnumerateFileRelativePaths(patchDir))
            {
                if (files.Contains(relativePath))
                {
                    // The patch is read fully into memory before File.Create truncates the same
                    // path, which would otherwise destroy it.
                    var patchContent = File.ReadAllBytes(Path.Combine(patchDir, relativePath));
                    var outPath = Path.Combine(outDir, relativePath);
                    var outPathDir = Path.GetDirectoryName(outPath);
                    if (outPathDir != null)
                    {
                        CreateIfNotExist(outPathDir);
                        using (var file = File.Create(outPath))
                        using (var oldFile = File.OpenRead(Path.Combine(baseDir, relativePath)))
                        {
                            // The factory returns a fresh stream over the same bytes each time
                            // BsDiff asks for one.
                            BinaryPatch.Apply(oldFile, () => new MemoryStream(patchContent), file);
                        }
                    }
                }
            }
        }

        private static IEnumerable<string> EnumerateFileRelativePaths(string sourceDir)
        {
            return Directory.GetFiles(sourceDir, "*", SearchOption.AllDirectories)
                .Select(p => ResolveRelativePath(sourceDir, p));
        }

        private static string ResolveRelativePath(string dirPath, string path)
        {
            var dirFullName = new DirectoryInfo(dirPath).FullName;
            var pathFullName = new FileInfo(path).FullName;
            // Strips the folder's full path to leave a relative one; C:\base\sub\a.dll under
            // C:\base becomes sub\a.dll.
            return pathFullName.Replace(dirFullName, string.Empty).TrimStart('\\');
        }

        private static void CreateIfNotExist(string dir)
        {
            var info = new DirectoryInfo(dir);
            if (!info.Exists)
            {
                info.Create();
            }
        }
    }
}
