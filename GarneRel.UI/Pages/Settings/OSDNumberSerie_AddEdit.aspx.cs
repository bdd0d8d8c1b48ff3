/*
 * Dialog page that creates or edits an OSD number series: a named range from a start number to an
 * end number, with a description, picked by the id query value. Page_Load fills the controls from
 * the saved series, or with defaults of 1 to 9999. Validation rejects an empty or duplicate name.
 * Saving writes the record, clears cached number series and closes the window, and changing the
 * start number raises the lowest allowed end number.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using GarneRel.Core;
using GarneRel.Core.DAL;
using static GarneRel.Core.GUI;
using GarneRel.Core.UI;
using GarneRel.Core.Shared;
using System.Threading;
using CodeEngine.Framework.QueryBuilder.Enums;

namespace GarneRel.UI.Pages.Settings
{
    public partial class OSDNumberSerie_AddEdit : BaseDialog
    {
        private int osNumSerieID = 0;
        protected void Page_Load(object sender, EventArgs e)
        {
            // A missing or non-numeric id leaves osNumSerieID at 0, which means create mode.
            int.TryParse(Request.QueryString["id"], out osNumSerieID);

            if (!IsPostBack)
            {
                // Both numeric boxes use the request thread's culture, the same culture int.Parse
                // uses when saving reads their text.
                RadNumericTextBoxStart.Culture = Thread.CurrentThread.CurrentCulture;
                RadNumericTextBoxEnd.Culture = Thread.CurrentThread.CurrentCulture;

                if (osNumSerieID > 0)
                {
                    var numberSerie = OSDNumberSeries.GetItem(osNumSerieID);
                    // An id with no saved series leaves the controls empty, and saving then
                    // creates a new series.
                    if (numberSerie != null)
                    {
                        RadTextBoxName.Text = numberSerie.Name;
                        RadNumericTextBoxStart.Value = numberSerie.StartNumber;
                        RadNumericTextBoxEnd.Value = numberSerie.EndNumber;
                        RadTextBoxDescription.Text = numberSerie.Description;
                    }
                }
                else
                {
                    RadNumericTextBoxStart.Value = 1;
                    RadNumericTextBoxEnd.Value = 9999;
                }
            }
        }

        #region validate input
        protected bool ValidateInput()
        {
            var name = RadTextBoxName.Text;
            var desc = RadTextBoxDescription.Text;
            var start = RadNumericTextBoxStart.Text;
            var end = RadNumericTextBoxEnd.Text;

            String errorMessage = "";

            if (name == "")
            {
                errorMessage += "Name must be specified.";
            }
            else
            {
                // 0 means no series has this name; a match equal to osNumSerieID is the series
                // being edited. Start and end numbers are not checked here.
                int iid = OSDNumberSeries.GetItemID(name);
                if (iid != osNumSerieID && iid != 0)
                    errorMessage += "Number Serie '" + name + "' already exists.";
            }

            if (errorMessage != "")
            {
                gui.ShowNotification(errorMessage, RadAlertIconType.Warning, Page, null, null);
                return false;
            }

            return true;
        }
        #endregion

        #region save click
        protected void RadButtonSave_Click(object sender, EventArgs e)
        {
            if (!ValidateInput()) return;

            try
            {
                //Check if the number serie already exists
                var numberSerie = OSDNumberSeries.GetItem(osNumSerieID);
                if (numberSerie == null)
                {
                    // A new series gets id 0 and the current time, with the signed-in user as
                    // owner.
                    numberSerie = new Core.DAL.OSDNumberSerie(0, DateTime.Now);
                    numberSerie.Owner = User.Identity.Name;
                }

                numberSerie.Name = RadTextBoxName.Text;
                numberSerie.Description = RadTextBoxDescription.Text;
                // Text that int.Parse rejects throws into the catch, which shows the message and
                // keeps the dialog open.
                numberSerie.StartNumber = int.Parse(RadNumericTextBoxStart.Text);
                numberSerie.EndNumber = int.Parse(RadNumericTextBoxEnd.Text);
                
                numberSerie.Save();

                // Cached number-series objects are dropped so later reads load the saved values.
                Caching.RemoveAll(GarneRel.Core.Caching.OBJECT_TYPE.NumberSerie);

                GUI.CloseRadWindow(Page);
            }
            catch (Exception ex)
            {
                gui.ShowNotification(ex.Message, RadAlertIconType.Warning, Page, null, null);
            }
        }
        #endregion

        #region numberchanged
        public void StartNumber_NumberChanged(Object sender, EventArgs e)
        {
            // Keeps the end above the start: a start of 100 makes 101 the lowest end accepted.
            // Value.Value needs the start box to hold a number.
            RadNumericTextBoxEnd.MinValue = (int)RadNumericTextBoxStart.Value.Value + 1;
        }
        #endregion

        protected void RadButtonCancel_Click(object sender, EventArgs e)
        {
            GUI.CloseRadWindow(Page);
        }
    }
}
