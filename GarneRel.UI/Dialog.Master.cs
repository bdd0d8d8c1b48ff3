/*
 * Code-behind for the master page used by dialog windows. It declares the head, form, content
 * placeholders, the Telerik script, AJAX, window, skin, stylesheet and decorator managers, a
 * notification and an OK button. Its init and load handlers do nothing, so all behaviour comes
 * from the markup and the content pages; Error switches to this master when its dialog parameter
 * is true.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Telerik.Web.UI;
using System.Web.UI.WebControls.Expressions;
using CALLEMEX.Controls;
using static GarneRel.Core.GUI;
using GarneRel.Core.DAL;
using GarneRel.UI.Controls;

namespace GarneRel.UI
{
    public class Dialog : System.Web.UI.MasterPage
    {
        protected HtmlHead Head;
        protected ContentPlaceHolder ContentplaceholderScriptHead;
        protected HtmlGenericControl dialogBody;
        protected HtmlForm form1;
        protected RadScriptManager RadScriptManager_Global_Dialog;
        protected RadAjaxManager RadAjaxManager_Global_Diaglog;
        protected RadWindowManager RadWindowManager_Global_Dialog;
        protected RadFormDecorator RadFormDecorator_Global_Dialog;
        protected RadSkinManager RadSkinManager_Global_Dialog;
        protected RadStyleSheetManager RadStyleSheetManager_Global_Dialog;
        protected ContentPlaceHolder Content;
        protected RadNotification RadSiteNotification;
        protected RadButton btnOk;
        protected ContentPlaceHolder ContentplaceholderScriptBody;

        protected void Page_Init(object sender, EventArgs e)
        {

        }
        protected void Page_Load(object sender, EventArgs e)
        {

        }

    }
}
