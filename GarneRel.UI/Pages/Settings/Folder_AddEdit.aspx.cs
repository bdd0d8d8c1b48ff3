using System;
using Telerik.Web.UI;
using GarneRel.Core.DAL;
using GarneRel.Core.UI;
using System.Web.UI.WebControls;
using GarneRel.Core;
using System.Data;
using static GarneRel.Core.GUI;
using GarneRel.Core.Shared;
using CodeEngine.Framework.QueryBuilder.Enums;

namespace GarneRel.UI.Pages.Settings
{
    public partial class Folder_AddEdit : BaseDialog
    {
        int itemId = -1;

        #region Page Events

        protected void Page_Load(object sender, EventArgs e)
        {
            if (Request.QueryString.Count > 0)
            {
                // A missing or non-numeric id keeps itemId at -1, so the dialog treats the request
                // as an add.
                int.TryParse(Request.QueryString["id"], out itemId);
            }

            if (!IsPostBack)
            {
                if (itemId != -1)
                {
                    base.HeaderTitle = "Edit Language";
                    LoadControls();
                }
                else
                    base.HeaderTitle = "Add Language";

                Session["Category"] = "Settings";
            }
        }

        #endregion

        #region in/out
        private void LoadControls()
        {
            ButtonCancel.Visible = true;

            // The edit path assumes that the id refers to an existing language item.
            LanguageAndCountryItem lac = LanguageAndCountry.GetByField(LanguageAndCountryItem.Field.LACID, Comparison.Equals, itemId);
            TextBoxLanguage.Text = lac.Value;
            
            //If Default Language, check Checkbox
            if (LanguageAndCountry.GetDefault() != null && lac.LACID == LanguageAndCountry.GetDefault().LACID)
                CheckBoxDefaultLanguage.Checked = true;
            else
                CheckBoxDefaultLanguage.Checked = false;
        }
        #endregion

        #region Inputvalidation

        protected bool ValidateInput()
        {
            var language = TextBoxLanguage.Text;

            if (language == "")
            {
                gui.ShowNotification("Language must be specified.", RadAlertIconType.Warning, Page, null, null);
                return false;
            }
            return true;
        }

        #endregion

        #region Actions

        protected void ButtonAddLanguageAndCountry_Click(object sender, EventArgs e)
        {
            if (!ValidateInput()) return;

            // Despite its name, this is set true only when the save raised DuplicateNameException,
            // and it stops the default flag from changing.
            bool uniqueName = false;                    //used later, check if the name is not unique and never gets added..
            LanguageAndCountryItem lac = null;
            string alertHeadline = "Language Error";    //alert headline
            // The flag is inverted: close is cleared only after a successful add or edit, and the
            // window closes only when it is false.
            bool close = true;                          //closes the models

            try
            {
                if (itemId == -1) //NEW
                {
                    try
                    {
                        // Adding throws DuplicateNameException when the name is already taken;
                        // that case gets an info alert, and other errors get an exclamation alert.
                        lac = LanguageAndCountry.NewLanguageAndCountry(TextBoxLanguage.Text); //trying to add..if fail, go to right catch, send correct alert
                        close = false;
                    }
                    catch (DuplicateNameException ex) //Name is not unique..
                    {
                        gui.ShowRadAlert(alertHeadline, ex.Message, RadAlertIconType.Information); //Different alert...
                        uniqueName = true;  //To not add default language and country
                    }
                    catch (Exception ex) //other sql exception
                    {
                        gui.ShowRadAlert(alertHeadline, ex.Message, RadAlertIconType.Warning);
                    }
                }
                else //EDIT
                {
                    try   //trying to edit..if fail, go to right catch, send correct alert
                    {
                        lac = LanguageAndCountry.GetByField(LanguageAndCountryItem.Field.LACID, Comparison.Equals, itemId);
                        lac.Value = TextBoxLanguage.Text;
                        lac.Save();
                        close = false;
                    }
                    catch (DuplicateNameException ex) //Name is not unique..
                    {
                        gui.ShowRadAlert(alertHeadline, ex.Message, RadAlertIconType.Information); //Different alert...
                        uniqueName = true;
                    }
                    catch (Exception ex) //other sql exception
                    {
                        gui.ShowRadAlert(alertHeadline, ex.Message, RadAlertIconType.Warning);
                    }
                }

                //set default
                if (!uniqueName) // If not unique, don't set default language and country
                {
                    if (CheckBoxDefaultLanguage.Checked) //User CHECKED him for Default Language
                    {
                        LanguageAndCountry.SetDefault(lac.LACID, true);
                    }
                    // The default flag is cleared only when this item is currently the default;
                    // unchecking a language that is not the default changes nothing.
                    if (!CheckBoxDefaultLanguage.Checked
                        && LanguageAndCountry.GetDefault() != null
                        && lac.LACID == LanguageAndCountry.GetDefault().LACID) //User UNCHECKED him for Default Language, but he was marked as Default language..
                    {
                        LanguageAndCountry.SetDefault(lac.LACID, false);
                    }
                }
                if (!close)
                    GUI.CloseRadWindow(Page);
            }
            catch (Exception ex1)
            {
                gui.ShowRadAlert(alertHeadline, "Error saving settings. " + ex1.Message, RadAlertIconType.Warning);
            }
        }

        public void ButtonCancel_Click(object sender, EventArgs e)
        {
            GUI.CloseRadWindow(Page);
        }
        #endregion
    }
}
