using System;
using System.IO;
using System.Linq;
using System.Web;

using Telerik.Web.UI;
using Telerik.Web.UI.Widgets;


namespace GarneRel.UI
{
    /// <summary>
    /// File explorer content over the physical folders given as view paths (package sources):
    /// folders are addressed by their file-system paths; files are stored and deleted only inside
    /// the upload and delete paths.
    /// </summary>
    public class FileSystemProvider : FileBrowserContentProvider
    {
        public FileSystemProvider(HttpContext context, string[] searchPatterns, string[] viewPaths, string[] uploadPaths, string[] deletePaths, string selectedUrl, string selectedItemTag)
            : base(context, searchPatterns, viewPaths, uploadPaths, deletePaths, selectedUrl, selectedItemTag)
        {
        }

        internal static bool IsInsideAny(string path, string[] folders)
        {
            // The trailing separator stops a sibling folder such as "RepoX" from passing as inside "Repo".
            char separator = Path.DirectorySeparatorChar;
            string full = Path.GetFullPath(path).TrimEnd(separator) + separator;
            return folders != null && folders.Any(f => !String.IsNullOrEmpty(f) &&
                full.StartsWith(Path.GetFullPath(f).TrimEnd(separator) + separator, StringComparison.OrdinalIgnoreCase));
        }

        private PathPermissions PermissionsOf(string path)
        {
            PathPermissions permissions = PathPermissions.Read;
            if (IsInsideAny(path, UploadPaths)) permissions |= PathPermissions.Upload;
            if (IsInsideAny(path, DeletePaths)) permissions |= PathPermissions.Delete;
            return permissions;
        }

        private DirectoryItem Folder(string path, FileItem[] files, DirectoryItem[] directories)
        {
            return new DirectoryItem(Path.GetFileName(path.TrimEnd('\\', '/')), Path.GetDirectoryName(path.TrimEnd('\\', '/')), path, String.Empty, PermissionsOf(path), files, directories);
        }

        /// <summary>
        /// The folder with its sub folders, or null outside the view paths.
        /// </summary>
        public override DirectoryItem ResolveRootDirectoryAsTree(string path)
        {
            if (!Directory.Exists(path) || !IsInsideAny(path, ViewPaths)) return null;
            DirectoryItem[] directories = Directory.GetDirectories(path).OrderBy(d => d).Select(d => Folder(d, null, null)).ToArray();
            return Folder(path, null, directories);
        }

        /// <summary>
        /// The folder with its files matching the search patterns, or null outside the view paths.
        /// </summary>
        public override DirectoryItem ResolveDirectory(string path)
        {
            if (!Directory.Exists(path) || !IsInsideAny(path, ViewPaths)) return null;
            PathPermissions permissions = PermissionsOf(path);
            string[] patterns = SearchPatterns == null || SearchPatterns.Length == 0 ? new[] { "*" } : SearchPatterns;
            FileItem[] files = patterns.SelectMany(p => Directory.GetFiles(path, p)).Distinct().OrderBy(f => f)
                .Select(f => new FileItem(Path.GetFileName(f), Path.GetExtension(f), new FileInfo(f).Length, path, String.Empty, String.Empty, permissions)).ToArray();
            return Folder(path, files, null);
        }

        /// <summary>
        /// Saves an uploaded file into the folder; returns its path, or an empty string outside the upload paths.
        /// </summary>
        public override string StoreFile(UploadedFile file, string path, string name, params string[] arguments)
        {
            string target = Path.Combine(path, Path.GetFileName(name));
            if (!IsInsideAny(target, UploadPaths)) return String.Empty;
            file.SaveAs(target);
            return target;
        }

        /// <summary>
        /// Deletes a file; returns an empty string, or the reason it was not deleted.
        /// </summary>
        public override string DeleteFile(string path)
        {
            if (!IsInsideAny(path, DeletePaths)) return "Deleting is not allowed in this folder.";
            File.Delete(path);
            return String.Empty;
        }

        /// <summary>
        /// Deletes a folder with its content; returns an empty string, or the reason it was not deleted.
        /// </summary>
        public override string DeleteDirectory(string path)
        {
            if (!IsInsideAny(path, DeletePaths)) return "Deleting is not allowed in this folder.";
            Directory.Delete(path, true);
            return String.Empty;
        }
    }
}
