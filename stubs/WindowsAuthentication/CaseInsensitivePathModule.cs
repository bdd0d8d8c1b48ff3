// Stand-in for IIS's case-insensitive path resolution (Mono's web host matches paths case-sensitively): an HttpModule
// that, when the requested file does not exist, finds it segment by segment ignoring case and rewrites the request
// to the path as it is on disk, so "/_setup/default.aspx" serves "_Setup/Default.aspx".
using System;
using System.IO;
using System.Linq;
using System.Web;

namespace GarneRel.Stubs.WindowsAuthentication
{
    public class CaseInsensitivePathModule : IHttpModule
    {
        public void Init(HttpApplication application)
        {
            application.BeginRequest += (sender, e) =>
            {
                HttpContext context = ((HttpApplication)sender).Context;
                string path = context.Request.FilePath;
                if (File.Exists(context.Request.PhysicalPath) || Directory.Exists(context.Request.PhysicalPath))
                    return;
                string onDisk = context.Request.PhysicalApplicationPath;
                string found = context.Request.ApplicationPath.TrimEnd('/');
                foreach (string segment in path.Substring(found.Length).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    string match = Directory.Exists(onDisk) ? Directory.EnumerateFileSystemEntries(onDisk).Select(Path.GetFileName)
                        .FirstOrDefault(n => string.Equals(n, segment, StringComparison.OrdinalIgnoreCase)) : null;
                    if (match == null)
                        return;
                    onDisk = Path.Combine(onDisk, match);
                    found += "/" + match;
                }
                if (path.EndsWith("/"))
                    found += "/";
                context.RewritePath(found, context.Request.PathInfo, context.Request.QueryString.ToString());
            };
        }

        public void Dispose()
        {
        }
    }
}
