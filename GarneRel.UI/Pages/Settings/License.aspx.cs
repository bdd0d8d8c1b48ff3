/*
 * Shows and replaces the stored license key in a dialog. On first load, LoadData formats the saved
 * key, validates it and fills the creation date, expiration date, license amount and type labels,
 * or shows a notification instead. The validate button fills the same labels for the typed key and
 * enables saving only when that key is valid, not expired and activated. Save validates the typed
 * key again and stores it. When the settings reported an empty license beforehand, it also clears
 * cached data. It then registers a client script that sends the browser to the dashboard. Each
 * path normalises input through FormatLicense first.
 */
using GarneRel.Core;
using static GarneRel.Core.License;
using GarneRel.Core.UI;
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Web;
using System.Web.UI.WebControls;
using Telerik.Web.UI;

namespace GarneRel.UI.Pages.Settings
{
   public class License : BaseDialog
   {
      /// <summary>
      /// Result of the most recent Validation.Validate call made by LoadData or either button
      /// handler; being static, it is shared by every instance of this page class.
      /// </summary>
      private static bool isValid = false;
      private static Guid notiID = new Guid();

      protected RadCodeBlock RadCodeBlock2;
      protected RadTextBox RadTextBoxLicense;
      protected RadButton ButtonValidate;
      protected Label LabelValidFrom;
      protected Label LabelValidTo;
      protected Label LabelType;
      protected Label LabelCAL;
      protected RadButton ButtonSave;

      protected void Page_Load(object sender, EventArgs e)
      {
         // Only the first request loads the stored key; postbacks are handled by the button click
         // handlers.
         if (!IsPostBack)
         {
            LoadData();
            Session["Category"] = "Settings";
         }
      }

      private void LoadData()
      {
         // Loading never offers saving; only ButtonValidate_Click can enable the save button.
         ButtonSave.Enabled = false;
         string licKey = GarneRel.Core.Settings.LicenseKey;

         // An empty stored key or the all-zero placeholder counts as no license and leads to the
         // blank-key warning.
         if ((licKey != "") && (licKey != "00000-00000-00000-00000-00000"))
         {
            try
            {
               // A stored key may lack dashes; FormatLicense adds them when the key has 25
               // characters.
               licKey = FormatLicense(licKey);
               isValid = Validation.Validate(licKey);

               if (isValid)
               {
                  RadTextBoxLicense.Text = licKey;
                  // Dates from Validation are converted to the server's local time and printed in
                  // the current request culture.
                  LabelValidFrom.Text = Validation.CreationDate(licKey).ToLocalTime().ToString(CultureInfo.CurrentCulture);
                  LabelValidTo.Text = Validation.ExpirationDate(licKey).ToLocalTime().ToString(CultureInfo.CurrentCulture);
                  LabelCAL.Text = Validation.LicenseAmount(licKey).ToString();
                  LabelType.Text = Validation.IsTrial(licKey) ? "Trial License" : "Full License";
               }
               else
               {
                  gui.ShowNotification("The current license key is not valid. Please enter a valid license key and click save!", GUI.RadAlertIconType.Warning, Page);
               }
            }
            catch (Exception ex)
            {
               gui.ShowNotification("The current license key is not valid. Please enter a valid license key and click save\n\n" + ex.Message, GUI.RadAlertIconType.Error, Page);
            }
         }
         else
         {
            gui.ShowNotification("The license license key cannot be blank, please enter a valid license key.", GUI.RadAlertIconType.Warning, Page);
         }
      }

      protected void ButtonValidate_Click(object sender, EventArgs e)
      {
         // Disabled first so that a key failing any later check leaves saving off, even if an
         // earlier key had enabled it.
         ButtonSave.Enabled = false;
         // FormatLicense turns empty input into the all-zero placeholder, so it is the placeholder
         // comparison below that catches a blank text box.
         var validateLic = FormatLicense(RadTextBoxLicense.Text);

         try
         {
            if (!string.IsNullOrEmpty(validateLic) && validateLic != "00000-00000-00000-00000-00000")
            {
               isValid = Validation.Validate(validateLic);

               if (isValid)
               {
                  LabelValidFrom.Text = Validation.CreationDate(validateLic).ToLocalTime().ToString(CultureInfo.CurrentCulture);
                  LabelValidTo.Text = Validation.ExpirationDate(validateLic).ToLocalTime().ToString(CultureInfo.CurrentCulture);
                  LabelCAL.Text = Validation.LicenseAmount(validateLic).ToString();
                  LabelType.Text = Validation.IsTrial(validateLic) ? "Trial License" : "Full License";

                  // Saving needs all three checks: a valid key, an expiration later than
                  // DateTime.Now, and activation; on the expired or not-activated paths the labels
                  // stay filled so the details show next to the warning.
                  if (Validation.ExpirationDate(validateLic) > DateTime.Now)
                  {
                     if (Validation.IsActivated(validateLic))
                     {
                        ButtonSave.Enabled = true;
                     }
                     else
                     {
                        gui.ShowNotification("The license key is not yet activated.", GUI.RadAlertIconType.Warning, Page);
                     }
                  }
                  else
                  {
                     gui.ShowNotification("The license key expired " + Validation.ExpirationDate(validateLic).ToLocalTime().ToString(CultureInfo.CurrentCulture), GUI.RadAlertIconType.Warning, Page);
                  }
               }
               else
               {
                  gui.ShowNotification("The license key entered is not valid!", GUI.RadAlertIconType.Warning, Page);
               }
            }
            else
            {
               gui.ShowNotification("The license license key cannot be blank, please enter a valid license key.", GUI.RadAlertIconType.Warning, Page);
            }
         }
         catch (Exception ex)
         {
            gui.ShowNotification("The license key entered is not valid!\n\n" + ex.Message, GUI.RadAlertIconType.Warning, Page);
         }
      }

      protected void ButtonSave_Click(object sender, EventArgs e)
      {
         bool redirectToDashboard = false;
         // Only Validation.Validate is checked again here; the expiration and activation checks
         // are in ButtonValidate_Click, which gates the save button.
         var validateLic = FormatLicense(RadTextBoxLicense.Text);
         try
         {
            if (!string.IsNullOrEmpty(validateLic) && validateLic != "00000-00000-00000-00000-00000")
            {
               isValid = Validation.Validate(validateLic);

               if (isValid)
               {
                  // Read before the new key is stored, so it reflects the settings as they were
                  // before this save.
                  bool isEmpty = GarneRel.Core.Settings.EmptyLicense;
                  GarneRel.Core.Settings.LicenseKey = FormatLicense(RadTextBoxLicense.Text);
                  ButtonSave.Enabled = false;

                  if (isEmpty)
                  {
                     // In this branch the application cache is cleared, and every
                     // HttpRuntime.Cache entry whose key contains ':' is removed as well.
                     Caching.Clear();

                     // Remove all cached items whose key contains a ':'
                     IDictionaryEnumerator ide = HttpRuntime.Cache.GetEnumerator();
                     while (ide.MoveNext())
                     {
                        string cacheKey = ide.Key.ToString();
                        if (cacheKey.Contains(":"))
                        {
                           HttpRuntime.Cache.Remove(cacheKey);
                        }
                     }

                     gui.ShowNotification("The new license key has been saved. You will now be redirected to the dashboard.", GUI.RadAlertIconType.Information, Page);
                     redirectToDashboard = true;
                  }
                  else
                  {
                     gui.ShowNotification("The new license key has been saved. You will now be redirected to the dashboard.", GUI.RadAlertIconType.Information, Page);
                     redirectToDashboard = true;
                  }
               }
               else
               {
                  gui.ShowNotification("License is not valid. Cannot save!", GUI.RadAlertIconType.Warning, Page);
               }
            }
            else
            {
               gui.ShowNotification("The license license key cannot be blank, please enter a valid license key.", GUI.RadAlertIconType.Warning, Page);
            }
         }
         catch (Exception ex)
         {
            gui.ShowNotification("The license key entered is not valid!\n\n" + ex.Message, GUI.RadAlertIconType.Warning, Page);
         }

         // The redirect runs in the browser: the startup script calls the page's
         // redirectToDashboard JavaScript function once the ASP.NET AJAX client application has
         // loaded.
         if (redirectToDashboard)
         {
            string checkScript = "<script language='javascript' type='text/javascript'>Sys.Application.add_load(redirectToDashboard);</script>";

            ClientScript.RegisterStartupScript(GetType(), "redirectToDashboard", checkScript);
         }
      }

      /// <summary>
      /// Null or empty input becomes the all-zero placeholder. A 25-character string with no dash
      /// gets a dash after every five characters; anything else is returned unchanged. Example:
      /// 'AAAAABBBBBCCCCCDDDDDEEEEE' gets dashes inserted at 5, 11, 17 and 23, since each insert
      /// shifts later groups by one. That gives 'AAAAA-BBBBB-CCCCC-DDDDD-EEEEE', and the loop stops
      /// at 29.
      /// </summary>
      private string FormatLicense(string maskedLicense)
      {
         if (string.IsNullOrEmpty(maskedLicense))
            maskedLicense = "00000-00000-00000-00000-00000";
         if (!maskedLicense.Contains("-") && maskedLicense.Length == 25)
         {
            StringBuilder sb = new StringBuilder(maskedLicense);

            for (int i = 5; i <= 25; i += 6)
            {
               sb.Insert(i, Convert.ToChar("-"));
            }
            return sb.ToString();
         }
         else
            return maskedLicense;
      }
   }
}
