/*
 * Registers a new computer in Configuration Manager by name and either a MAC address or a BIOS
 * GUID. The name box starts with the configured naming prefix, or "PXE" when none is set. Before
 * creating the record, OK looks up the chosen identifier and stops with a warning if a computer
 * already has it. It then creates the record and stores the name in session under a per-user key.
 * Finally it closes the window, passing back the name and whether the user may browse computers.
 */
namespace GarneRel.UI.Pages.OSD
{
    using System;
    using System.Threading;
    using System.Web;

    using Telerik.Web.UI;

    using GarneRel.MDT;
    using GarneRel.Core;
    using GarneRel.Core.UI;
    using RadAlertIconType = GarneRel.Core.GUI.RadAlertIconType;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;
    using System.Web.UI;

    public class RegisterComputer : BaseDialog
    {
        /// <summary>
        /// Hidden field that carries the naming prefix to the client page.
        /// </summary>
        protected HtmlInputHidden prefixValueID;
        protected Label LabelNameDesc;
        protected RadTextBox RadTextBoxName;
        protected RadioButtonList RadioButtonListIDType;
        protected RadMaskedTextBox RadTextBoxMAC;
        protected RadMaskedTextBox RadMaskedTextUUID;
        protected RadButton RadButtonOK;
        protected RadButton RadButtonCancel;

        #region Variables
        private string prefixName = string.Empty;
        #endregion

        #region Events
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!IsPostBack)
            {
                LoadSettings();
            }
        }

        #region Methods

        private void LoadSettings()
        {           
            switch (Settings.NamingMethod)
            {
                case "PrefixMAC":
                    break;
                case "NoAuto":
                    break;
            }

            prefixName = Settings.NamingPrefix;
            // An empty configured prefix falls back to "PXE", so the name box never starts blank.
            if (prefixName == string.Empty) prefixName = "PXE";

            RadTextBoxName.Text = prefixName;
            prefixValueID.Value = prefixName;
        }
        #endregion
        #endregion

        protected void RadButtonOK_Click(object sender, EventArgs e)
        {
            // Super admins always count as having access; other users need the BrowseComputers
            // feature. The result is passed back when the window closes.
            bool hasAccess = (Security.IsPortalSuperAdmin()) ? true : Security.HasAccessToFeature("BrowseComputers");
            Computer mdtComputer = new Computer(Settings.ConfigMgr_Server);
            if (RadioButtonListIDType.SelectedValue == "mac")
            {
               // TextWithLiterals includes the mask separators, so the lookup receives a
               // colon-separated address.
               if (mdtComputer.WMIComputerIDByMACAddress(RadTextBoxMAC.TextWithLiterals, true) > 0)
               {
                   gui.ShowNotification("A computer with this MAC Address already exists in Configuration Manager", RadAlertIconType.Warning, Page);
                   return;
               }
            }
            else
            {
                // Only the identifier chosen in the radio list is checked for duplicates; the
                // other one is not examined.
                if (mdtComputer.WMIComputerNamesBySMBIOSGUID(RadMaskedTextUUID.TextWithLiterals, true).Count > 0)
                {
                    gui.ShowNotification("A computer with this BIOS GUID already exists in Configuration Manager", RadAlertIconType.Warning, Page);
                    return;
                }
            }

            // Both masked values are passed whatever the selected type, so the hidden box's text
            // goes along too.
            uint resourceID = mdtComputer.CreateComputer(RadTextBoxName.Text, RadTextBoxMAC.TextWithLiterals, RadMaskedTextUUID.TextWithLiterals, false);
            Logging.AddNew(LogType.Computer, "The temporary computer with the name '" + RadTextBoxName.Text + "' (ResourceID (returned): " + resourceID.ToString() + ", MAC: " + RadTextBoxMAC.TextWithLiterals + ", BIOS GUID: " + RadMaskedTextUUID.TextWithLiterals + ")  was sucessfully registered in Configuration Manager", LogLevel.Information);
            // Session key is the user name plus "_register", holding the new computer's name.
            HttpContext.Current.Session[Thread.CurrentPrincipal.Identity.Name + "_register"] = RadTextBoxName.Text;
            GarneRel.Core.GUI.CloseRadWindow(Page, RadTextBoxName.Text, hasAccess);
        }

        protected void RadButtonCancel_Click(object sender, EventArgs e)
        {
            GarneRel.Core.GUI.CloseRadWindow(Page, null);
        }

        protected void RadioButtonListIDType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Changing the identifier type resets the name box to the prefix and discards any name
            // already typed.
            prefixName = Settings.NamingPrefix;
            if (prefixName == string.Empty) prefixName = "PXE";
            RadTextBoxName.Text = prefixName;

            if (RadioButtonListIDType.SelectedValue == "mac")
            {
                RadMaskedTextUUID.Visible = false;
                RadTextBoxMAC.Visible = true;
            }
            else
            {
                RadTextBoxMAC.Visible = false;
                RadMaskedTextUUID.Visible = true;
            }
        }

       #region Format mask input in control
        protected void RadTextBoxMAC_Load(object sender, EventArgs e)
        {
            // These masks are set each time the control loads, so they hold on postbacks too.
            RadTextBoxMAC.Mask = GenerateHexMask("hh:hh:hh:hh:hh:hh");
        }

        protected void RadMaskedTextUUID_Load(object sender, EventArgs e)
        {
            RadMaskedTextUUID.Mask = GenerateHexMask("hhhhhhhh-hhhh-hhhh-hhhh-hhhhhhhhhhhh");
        }

        private string GenerateHexMask(string mask)
        {
            // Each "h" becomes a one-of-sixteen choice, so "hh:" turns into two hex-digit slots
            // followed by a literal colon. Only uppercase A-F are listed.
            return mask.Replace("h", "<0|1|2|3|4|5|6|7|8|9|A|B|C|D|E|F>"); 
        }
       #endregion
    }
}
