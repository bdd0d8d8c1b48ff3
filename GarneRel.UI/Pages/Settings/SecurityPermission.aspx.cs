/*
 * Shows every security permission in a grid: the first load rebinds it and marks the Settings
 * category in session, and NeedDataSource supplies the full list whenever the grid asks.
 */
using GarneRel.Core.DAL;
using GarneRel.Core.UI;
using System;

namespace GarneRel.UI.Pages.Settings
{
   public class SecurityPermission : BasePage
   {
      protected Telerik.Web.UI.RadGrid RadGridDefault;

      protected void Page_Load(object sender, EventArgs e)
      {
         if (!Page.IsPostBack)
         {
            RadGridDefault.Rebind();
            Session["Category"] = "Settings";
         }
      }

      protected void RadGridDefault_NeedDataSource(object source, Telerik.Web.UI.GridNeedDataSourceEventArgs e)
      {
         RadGridDefault.DataSource = GarneRel.Core.DAL.SecurityPermission.GetAll();
      }
   }
}
