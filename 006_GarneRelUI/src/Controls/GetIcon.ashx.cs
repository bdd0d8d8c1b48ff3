using System;
using System.Drawing;
using System.IO;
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
            Bitmap png = new Bitmap(serverPath, true);

            //  Convert to icon bitmap
            Icon me = Icon.FromHandle(png.GetHicon());

            //  Write the values to the output stream
            MemoryStream memory = new MemoryStream();
            me.Save(memory);
            memory.WriteTo(context.Response.OutputStream);
        }


        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
