/*
 * Extracts every entry of a zip archive under a destination folder and keeps the entries' last
 * write times. Directory entries are created as they are met and their paths collected; file
 * entries are written whole, with their parent folder created if needed. GetEntryPath rejects any
 * entry that resolves outside the destination before anything is written for it. At the end the
 * collected folder times are set again, longest path first, since creating files inside a folder
 * updates its last write time.
 */
using System;
using System.IO.Compression;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace GarneRel.Core
{
    public class Zip
    {
        /// <summary>
        /// Orders paths by length and breaks ties with string.CompareTo, so 'a\' sorts before
        /// 'a\b\', and the reversed dictionary yields the deeper path first.
        /// </summary>
        private class LengthComparer : IComparer<string>
        {
            public int Compare(string x, string y)
            {
                int result = x.Length.CompareTo(y.Length);

                if (result == 0)
                {
                    return x.CompareTo(y);
                }
                else
                {
                    return result;
                }
            }
        }

        public static void UnZip(string zipFile, string destination)
        {
            using (Stream fs = File.Open(zipFile, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                using (ZipArchive archive = new ZipArchive(fs))
                {
                    SortedDictionary<string, System.DateTime> pathsForUpdateWithModifyDate = new SortedDictionary<string, System.DateTime>(new LengthComparer());
                    
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        if (!string.IsNullOrEmpty(entry.FullName))
                        {
                            // A directory entry has no bytes and an empty Name, as for a FullName
                            // ending in a slash; an empty file still has a Name and goes to
                            // SaveFile.
                            if (entry.Length == 0 && string.IsNullOrEmpty(entry.Name))
                            {
                                string folderPath = Path.GetDirectoryName(entry.FullName);
                                if (folderPath != null)
                                {
                                    SaveFolder(entry, destination);
                                    // SaveFolder runs first and throws for a path outside the
                                    // destination, so only checked paths are recorded here; a
                                    // repeated directory entry makes Add throw.
                                    pathsForUpdateWithModifyDate.Add(Path.Combine(destination, entry.FullName), entry.LastWriteTime.DateTime);
                                }

                            }
                            else
                            {
                                SaveFile(entry, destination);
                            }
                        }
                    }

                    foreach (KeyValuePair<string, System.DateTime> pair in pathsForUpdateWithModifyDate.Reverse())
                    {
                        Directory.SetLastWriteTime(pair.Key, pair.Value);
                    }
                }
            }
        }

        private static void SaveFolder(ZipArchiveEntry entry, string destinationPath)
        {
            try
            {
                var createdDirectoryInfo = Directory.CreateDirectory(GetEntryPath(destinationPath, entry.FullName));
                if (createdDirectoryInfo != null)
                {
                    createdDirectoryInfo.LastWriteTime = entry.LastWriteTime.DateTime;
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        private static void SaveFile(ZipArchiveEntry entry, string destinationPath)
        {
            try
            {
                // The path check comes before the folder creation below, so an escaping entry
                // throws before anything is created.
                string filePath = GetEntryPath(destinationPath, entry.FullName);

                Stream readstream = entry.Open();

                string foldername = Path.GetDirectoryName(entry.FullName);
                string foldernamePath = Path.Combine(destinationPath, foldername);

                if (!Directory.Exists(foldernamePath))
                    Directory.CreateDirectory(foldernamePath);

                var writefilestream = new FileStream(filePath, FileMode.Create, FileAccess.Write);

                // The buffer is sized to the entry's uncompressed Length, so the whole entry is
                // held in memory before a single write.
                var buffer = new Byte[entry.Length];
                // A single Read is not guaranteed to fill the buffer, so reads repeat until it is
                // full or the stream ends, and only the bytes read are written. The (int) cast
                // also limits an entry to 2 GB.
                int length = 0;
                int read;
                while (length < buffer.Length && (read = readstream.Read(buffer, length, (int)entry.Length - length)) > 0)
                {
                    length += read;
                }

                writefilestream.Write(buffer, 0, length);

                readstream.Close();
                writefilestream.Close();
                // The time is set after both streams close, so no further write to the file
                // follows the stamp.
                if (File.Exists(filePath))
                {
                    File.SetLastWriteTime(filePath, entry.LastWriteTime.DateTime);
                }
            }
            catch (Exception)
            {

                throw;
            }
        }

        /// <summary>
        /// Example: with destination C:\out and entry ..\x.txt the full path is C:\x.txt, which
        /// does not start with C:\out\, so the method throws; the added trailing separator stops
        /// C:\outside from passing as a prefix of C:\out. The second test admits an entry that
        /// resolves to the destination itself, an empty destination is measured against the current
        /// directory, and the combined path, not the full one, is returned.
        /// </summary>
        private static string GetEntryPath(string destinationPath, string entryName)
        {
            string path = Path.Combine(destinationPath, entryName);
            string basePath = Path.GetFullPath(string.IsNullOrEmpty(destinationPath) ? "." : destinationPath);
            if (!basePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                basePath += Path.DirectorySeparatorChar;

            string fullPath = Path.GetFullPath(path);
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase) &&
                !string.Equals(fullPath + Path.DirectorySeparatorChar, basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new IOException("Zip entry '" + entryName + "' is outside the destination folder.");
            }
            return path;
        }
    }
}
