/*
 * Dialog that creates or edits a software source, which has a name and a UNC path, and can mark it
 * as the default source for creation. The id query value picks the mode: -1 means a new record,
 * and any other value loads an existing one. Saving runs in this order: a check for missing
 * fields, a write probe that creates and deletes a temporary file in the path, a check that no
 * other record uses that path, the record save, and then an update of the default-create and
 * default-import flags before the window closes.
 */
using GarneRel.Core.DAL;
using GarneRel.Core.Extensions;
using System;
using GarneRel.Core.UI;
using GarneRel.Core;
using System.Web.UI;
using System.Security.Principal;
using System.DirectoryServices;
using System.DirectoryServices.AccountManagement;
using System.IO;
using Telerik.Web.UI;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Security;
using Microsoft.Win32.SafeHandles;
using System.Runtime.ConstrainedExecution;
using CodeEngine.Framework.QueryBuilder.Enums;
using CodeEngine.Framework.QueryBuilder;

namespace GarneRel.UI.Pages.Settings {
    public partial class PackageShares_AddEdit : BaseDialog
    {
        private int itemId = -1;

        protected void Page_Load(object sender, EventArgs e)
        {
            // TryParse overwrites itemId even when parsing fails, setting it to 0, so only a
            // missing id keeps the -1 that means a new record.
            if (Request.QueryString["id"] != null)
                int.TryParse(Request.QueryString["id"], out itemId);

            if (!Page.IsPostBack)
            {
                if (itemId != -1)
                {
                    //Edit
                    this.HeaderTitle = "Edit Software Source";
                    LoadControls();
                }
                else
                {
                    //New
                    this.HeaderTitle = "Create Software Source";
                    // When no source exists yet, the first one is forced to be the default-create
                    // source: the box is checked and then locked.
                    if(Repository.GetAll(null).Count == 0)
                    {
                        CheckBoxDefaultCreateShare.Checked = true;
                        CheckBoxDefaultCreateShare.Enabled = false;
                    }
                }

                Session["Category"] = "Settings";
            }
        }

        private void LoadControls()
        {
            RepositoryItem item = Repository.GetByField(RepositoryItem.Field.ID, Comparison.Equals, itemId);
            TextBoxName.Text = item.Name;
            TextBoxPath.Text = item.RepPath;
            // The checkbox shows whether this record is the current default-create source; when
            // there is no default, the box keeps its markup state.
            RepositoryItem defaultItem = Repository.GetDefaultCreate();
            if (defaultItem != null)
            {
                if (item.ID == defaultItem.ID)
                    CheckBoxDefaultCreateShare.Checked = true;
                else
                    CheckBoxDefaultCreateShare.Checked = false;
            }
        }

        protected bool ValidateInput()
        {
            var name = TextBoxName.Text;
            var path = TextBoxPath.Text;
            var somethingIsMissing = string.Empty;

            // Only one message is reported at a time, because the path is checked only when a name
            // is given. For example, if both fields are empty, only "Name must be specified." is
            // shown.
            if (name != "")
            {
                if (path == "")
                    somethingIsMissing += "UNC Path must be specified.";
            }
            else
            {
                somethingIsMissing += "Name must be specified.";
            }

            if (somethingIsMissing != "")
            {
                gui.ShowNotification(somethingIsMissing, GUI.RadAlertIconType.Error, this.Page);
                return false;
            }

            return true;
        }

        protected void ButtonSave_Click(object sender, EventArgs e) {
            if (!ValidateInput()) return;

            bool cancel = false;
            bool pathError = false;
            RepositoryItem shareItem = null;

            //Validate path permission  
            pathError = CheckTargetWriteAccess(TextBoxPath.Text, true) ? false : true;

            // The write probe runs before any database lookup, so a path that cannot be written to
            // stops the save with only the warning from CheckTargetWriteAccess.
            if (!pathError)
            {

                if (itemId != -1)
                {
                    //Edit        
                    try
                    {
                        RepositoryItem item = Repository.GetByField(RepositoryItem.Field.RepPath, Comparison.Equals, TextBoxPath.Text);
                        // A record with the same path counts as a conflict only when it is a
                        // different record, so keeping an edited item's own path passes.
                        if (item != null && item.ID != itemId)
                        {
                            gui.ShowRadAlert("Chosen path is already created !");
                            cancel = true;
                        }
                        else
                        {
                            // The record is reloaded by ID, both fields are overwritten, and then
                            // it is saved.
                            shareItem = Repository.GetByField(RepositoryItem.Field.ID, Comparison.Equals, itemId);
                            shareItem.Name = TextBoxName.Text;
                            shareItem.RepPath = TextBoxPath.Text;
                            shareItem.Save();
                        }
                    }
                    catch (Exception ex)
                    {
                        gui.ShowRadAlert(ex.Message);
                        // Setting pathError here also skips the default-flag step below.
                        pathError = true;
                    }
                }
                else
                {
                    //New
                    try
                    {
                        RepositoryItem validateItem = Repository.GetByField(RepositoryItem.Field.RepPath, Comparison.Equals, TextBoxPath.Text);
                        if (validateItem != null)
                        {
                            gui.ShowRadAlert("Chosen path is already created !");
                            cancel = true;
                        }
                        else
                        {
                            // NewRepository returns the created item, and its ID is used by the
                            // default-flag step below.
                            shareItem = Repository.NewRepository(TextBoxName.Text, TextBoxPath.Text);
                        }

                    }
                    catch (Exception ex)
                    {
                        gui.ShowRadAlert(ex.Message);
                    }
                }

                // This step runs only when no duplicate path was found and pathError was not set.
                if (!cancel && !pathError)
                    try
                    {
                        // If checked, this item becomes default-create. If unchecked while it is
                        // the default-create source, that flag is cleared and it becomes
                        // default-import instead. Only when there is no default-create source is a
                        // default-import flag on this item cleared.
                        if (CheckBoxDefaultCreateShare.Checked)
                        {
                            Repository.SetDefaultCreate(shareItem.ID, true);
                        }
                        else if (Repository.GetDefaultCreate() != null)
                        {
                            if (shareItem.ID == Repository.GetDefaultCreate().ID)
                            {
                                Repository.SetDefaultCreate(shareItem.ID, false);
                                Repository.SetDefaultImport(shareItem.ID, true);
                            }
                        }
                        else if (Repository.GetDefaultImport() != null)
                        {
                            if (shareItem.ID == Repository.GetDefaultImport().ID)
                                Repository.SetDefaultImport(shareItem.ID, false);
                        }

                        // The window closes only after the flag step succeeds; an exception leaves
                        // it open and shows the alert.
                        GUI.CloseRadWindow(this.Page);
                    }
                    catch (Exception ex)
                    {
                        gui.ShowRadAlert(ex.Message);
                    }
            }
        }

        private bool CheckTargetWriteAccess(string path, bool notifyOnFail)
        {
            bool write = true;
            string sGuidFile;

            try
            {
                // A GUID name avoids clashing with an existing file, which FileMode.CreateNew
                // would reject with an exception.
                sGuidFile = Guid.NewGuid().ToString(); //Unique file name
                using (FileStream fs = new FileStream(System.IO.Path.Combine(path, sGuidFile), FileMode.CreateNew)) { }
                // Any exception during either the create or the delete is treated as no write
                // access, including a delete that fails after a successful create.
                File.Delete(System.IO.Path.Combine(path, sGuidFile));
            }
            catch (Exception) //No write access !
            {
                if(notifyOnFail) gui.ShowNotification("Unable to gain write access to the path '" + path + "'.", GUI.RadAlertIconType.Warning, this.Page);
                return false;
            }

            return write;
        }

        public void ButtonCancel_Click(object sender, EventArgs e)
        {
            GUI.CloseRadWindow(this.Page);
        }
    }
}
