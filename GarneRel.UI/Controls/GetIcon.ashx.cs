using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Web;

namespace GarneRel.UI.Controls
{
    public class GetIcon : IHttpHandler
    {
		public void ProcessRequest(HttpContext context)
        {
            //  Get the requested file
            string url = context.Request["file"];
            if (string.IsNullOrEmpty(url)) return;

            // Indicate that the output will be an icon
            context.Response.ContentType = "image/vnd.microsoft.icon";

            //  Get full physical path
            string serverPath = context.Server.MapPath(url);
            if (!File.Exists(serverPath)) return;

            //  Open the requested PNG file
            using (Bitmap png = new Bitmap(serverPath, true))
            {
                //  Convert to icon bitmap
                IntPtr hIcon = png.GetHicon();
                try
                {
                    using (Icon me = Icon.FromHandle(hIcon))
                    //  Write the values to the output stream
                    using (MemoryStream memory = new MemoryStream())
                    {
                        me.Save(memory);
                        memory.WriteTo(context.Response.OutputStream);
                    }
                }
                finally
                {
                    // user32 exists only on Windows; elsewhere the handle is not a Win32 icon.
                    if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                        DestroyIcon(hIcon);
                }
            }
        }

        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool DestroyIcon(IntPtr hIcon);


        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
