/*
 * Streams a file from one of the configured repository folders to the browser, chosen by the path
 * query parameter. ProcessRequest maps the first repository name that the path starts with onto
 * that repository's folder. It rejects paths that contain a ".." segment or resolve outside the
 * folder, then hands the file to WriteFile with a content type. The context and the repository map
 * are kept on the instance for one request.
 */
using System;
using System.IO;
using System.Web;
using System.Collections.Generic;

using System.Data.SqlClient;
using GarneRel.Core.Utils;
using Telerik.Web.UI;
using Microsoft.ConfigurationManagement.ManagementProvider;
using GarneRel.Core.DAL;


namespace GarneRel.UI
{
    public class FileSystemHandler : IHttpHandler
    {

        private HttpContext _context;

        private string _itemHandlerPath;
        
        private HttpContext Context
        {
            get { return _context; }
            set { _context = value; }
        }

        Dictionary<string, string> mappedPaths;

        //
        //store info that should be persisted for the lifetime of are request 
        //
        private void Initialize()
        {
            mappedPaths = new Dictionary<string, string>();
            foreach (RepositoryItem item in Repository.GetAll(null))
            {
                // Dictionary.Add throws on a duplicate repository name, so names must be unique.
                mappedPaths.Add(item.Name, item.RepPath);
            }
        }

        public void ProcessRequest(HttpContext context)
        {
            Context = context;

            if (Context.Request.QueryString["path"] == null) { return; }

            Initialize();

            string path = Context.Server.HtmlDecode(Context.Request.QueryString["path"]);
            string itemPath = "";
            string basePath = null;

            foreach (KeyValuePair<string,string > item in mappedPaths)
            {
                // A repository "Docs" at D:\Repo\Docs maps the path "Docs/a/b.txt" to
                // D:\Repo\Docs\a\b.txt.
                if (path.ToLower().StartsWith(item.Key.ToLower()))
                {
                    // Mapping is case-sensitive, so a prefix that matched only case-insensitively
                    // is left unmapped, and that request is then rejected by IsInsideFolder.
                    itemPath = (path.StartsWith(item.Key, StringComparison.Ordinal) ? item.Value + path.Substring(item.Key.Length) : path).Replace("/", @"\");
                    basePath = item.Value;
                    break;
                }
            }

            if (basePath == null || string.IsNullOrEmpty(itemPath))
                return;

            // Wrapping the path in backslashes lets a leading or trailing ".." segment match too;
            // "Docs/../x" becomes D:\Repo\Docs\..\x and is refused.
            if ((@"\" + itemPath + @"\").Contains(@"\..\"))
                return;

            if (!IsInsideFolder(itemPath, basePath))
                return;

            // WriteFile ends the response, so once one of these branches runs, the general call
            // below is not reached.
            if (Path.GetExtension(itemPath).Equals(".docx", StringComparison.CurrentCultureIgnoreCase))
            {
                WriteFile(itemPath, "application/vnd.openxmlformats-officedocument.wordprocessingml.document", Context.Response);
            }


            // just change the content type depending on image type
            if (Path.GetExtension(itemPath).Equals(".jpg", StringComparison.CurrentCultureIgnoreCase))
            {
                WriteFile(itemPath, "image/jpeg", Context.Response);
            }

            // write the binary data
            WriteFile(itemPath, MimeMapping.GetMimeMapping(itemPath), Context.Response);

        }


        private static bool IsInsideFolder(string filePath, string folder)
        {
            string root = Path.GetFullPath(string.IsNullOrEmpty(folder) ? "." : folder.Replace("/", @"\"));
            // The trailing separator keeps a sibling folder such as D:\Repo\Docs2 from passing as
            // inside D:\Repo\Docs.
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
                root += Path.DirectorySeparatorChar;
            return Path.GetFullPath(filePath).StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        private void WriteFile(string physicalPathToFile, string contentType, HttpResponse response)
        {
            response.BufferOutput = true;
            // Clearing drops anything buffered so far, so only the file reaches the client.
            response.Clear();

            string originalContentType = response.ContentType;
            response.ContentType = (contentType == "") ? response.ContentType : contentType;


            // if its not a text/html file, 
            // go download it rather than letting IE render it.

            string fileExtesnion = Path.GetExtension(physicalPathToFile);

            // HTML and XML files may render in the browser; every other file is sent as an
            // attachment under its own name.
            if (fileExtesnion != ".htm" && fileExtesnion != ".html" && fileExtesnion != ".xml")
            {
                response.AddHeader("content-disposition", "attachment; filename=" + Path.GetFileName(physicalPathToFile));
            }
            response.WriteFile(physicalPathToFile);
            response.Flush();
            response.End();

        }

        /// <summary>
        /// Returns false because the handler keeps per-request state in fields, so an instance must
        /// not serve two requests.
        /// </summary>
        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
