/*
 * Dialog page for editing a 32-bit program flag word through one checkbox per named flag,
 * returning the resulting number to the window that opened it. On the first request Page_Load
 * copies the incoming value into TextBoxProgramFlag, and LoadData ticks each checkbox whose flag
 * is set in that value. UpdateFlag rebuilds the number from the checkboxes into the same text box,
 * and ButtonSubmit_Click sends whatever the text box holds back through window.returnValue. The
 * text box is therefore the one place where the current value is kept between postbacks.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

using Telerik.Web.UI;

using GarneRel.Core;

namespace GarneRel.UI.Dialogs
{
    public partial class ProgramFlag : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            string selectedFlags = "";
            // Raw string from the request. It may be null or empty, and in that case LoadData is
            // skipped and every box stays unchecked.
            selectedFlags = Request["value"];
            string label = Request["label"];

            if (string.IsNullOrEmpty(label))
                label = "Program Flag";

            // Encoded because the caption is taken from the request. This runs on every request,
            // postbacks included.
            LabelProgramFlag.Text = HttpUtility.HtmlEncode(label);
            // Runs only on the first request, so a value that was edited or recomputed during
            // postbacks is not overwritten by the original request value.
            if (!this.Page.IsPostBack) TextBoxProgramFlag.Text = selectedFlags;

            if (!this.Page.IsPostBack)
            {
                if (!string.IsNullOrEmpty(selectedFlags))
                {
                    // uint.Parse throws on text that is not a whole number in the uint range, such
                    // as a negative number or letters.
                    this.LoadData(uint.Parse(selectedFlags));
                }
            }
        }

        /// <summary>
        /// Each of the 26 checkboxes is set on its own from Program.IsProgramFlagsSet for the
        /// matching Program.ProgramFlags member, so the order of these lines does not matter.
        /// </summary>
        private void LoadData(uint selectedFlags)
        {
            AUTHORIZED_DYNAMIC_INSTALL.Checked = Program.IsProgramFlagsSet(selectedFlags, Program.ProgramFlags.AUTHORIZED_DYNAMIC_INSTALL);
            USECUSTOMPROGRESSMSG.Checked = Program.IsProgramFlagsSet(selectedFlags, Program.ProgramFlags.USECUSTOMPROGRESSMSG);
            DEFAULT_PROGRAM.Checked = Program.IsProgramFlagsSet(selectedFlags, Program.ProgramFlags.DEFAULT_PROGRAM);
            DISABLEMOMALERTONRUNNING.Checked = Program.IsProgramFlagsSet(selectedFlags, Program.ProgramFlags.DISABLEMOMALERTONRUNNING);
            MOMALERTONFAIL.Checked = Program.IsProgramFlagsSet(selectedFlags, Program.ProgramFlags.MOMALERTONFAIL);
            RUN_DEPENDANT_ALWAYS.Checked = Program.IsProgramFlagsSet(selectedFlags, Program.ProgramFlags.RUN_DEPENDANT_ALWAYS);
            WINDOWS_CE.Checked = Program.IsProgramFlagsSet(selectedFlags, Program.ProgramFlags.WINDOWS_CE);
            COUNTDOWN.Checked = Program.IsProgramFlagsSet(selectedFlags, Program.ProgramFlags.COUNTDOWN);
            FORCERERUN.Checked = Program.IsProgramFlagsSet(selectedFlags, Program.ProgramFlags.FORCERERUN);
            DISABLED.Checked = Program.IsProgramFlagsSet(selectedFlags, Program.ProgramFlags.DISABLED);
            UNATTENDED.Checked = Program.IsProgramFlagsSet(selectedFlags, Program.ProgramFlags.UNATTENDED);
            USERCONTEXT.Checked = Program.IsProgramFlagsSet(selectedFlags, Program.ProgramFlags.USERCONTEXT);
            ADMINRIGHTS.Checked = Program.IsProgramFlagsSet(selectedFlags, Program.ProgramFlags.ADMINRIGHTS);
            EVERYUSER.Checked = Program.IsProgramFlagsSet(selectedFlags, Program.ProgramFlags.EVERYUSER);
            NOUSERLOGGEDIN.Checked = Program.IsProgramFlagsSet(selectedFlags, Program.ProgramFlags.NOUSERLOGGEDIN);
            OKTOQUIT.Checked = Program.IsProgramFlagsSet(selectedFlags, Program.ProgramFlags.OKTOQUIT);
            OKTOREBOOT.Checked = Program.IsProgramFlagsSet(selectedFlags, Program.ProgramFlags.OKTOREBOOT);
            USEUNCPATH.Checked = Program.IsProgramFlagsSet(selectedFlags, Program.ProgramFlags.USEUNCPATH);
            PERSISTCONNECTION.Checked = Program.IsProgramFlagsSet(selectedFlags, Program.ProgramFlags.PERSISTCONNECTION);
            RUNMINIMIZED.Checked = Program.IsProgramFlagsSet(selectedFlags, Program.ProgramFlags.RUNMINIMIZED);
            RUNMAXIMIZED.Checked = Program.IsProgramFlagsSet(selectedFlags, Program.ProgramFlags.RUNMAXIMIZED);
            HIDEWINDOW.Checked = Program.IsProgramFlagsSet(selectedFlags, Program.ProgramFlags.HIDEWINDOW);
            OKTOLOGOFF.Checked = Program.IsProgramFlagsSet(selectedFlags, Program.ProgramFlags.OKTOLOGOFF);
            ANY_PLATFORM.Checked = Program.IsProgramFlagsSet(selectedFlags, Program.ProgramFlags.ANY_PLATFORM);
            SUPPORT_UNINSTALL.Checked = Program.IsProgramFlagsSet(selectedFlags, Program.ProgramFlags.SUPPORT_UNINSTALL);
            SHOW_IN_ARP.Checked = Program.IsProgramFlagsSet(selectedFlags, Program.ProgramFlags.SHOW_IN_ARP);
        }

        protected void ButtonSubmit_Click(object sender, EventArgs e)
        {
            String csname = "Script";
            String csscript;
            csscript = "<script language='javascript'>";
            // Same return path as a modal dialog result. JavaScriptStringEncode stops the text
            // from breaking out of the quoted literal, and then the dialog closes itself.
            csscript += "window.returnValue='" + HttpUtility.JavaScriptStringEncode(TextBoxProgramFlag.Text) + "';window.close();";
            csscript += "</script>";
            this.Page.ClientScript.RegisterStartupScript(typeof(String), csname, csscript);
        }

        /// <summary>
        /// Rebuilds the flag word from zero instead of adjusting the previous value, so the result
        /// depends only on which boxes are ticked now.
        /// </summary>
        protected void UpdateFlag(object sender, System.EventArgs e)
        {
            uint selectedFlags = new uint();
            
            // Each box adds its own power of two, so the additions give the same result as a
            // bitwise OR and no two boxes can carry into each other. For example, UNATTENDED
            // (8192) plus ADMINRIGHTS (32768) gives 40960.
            if (AUTHORIZED_DYNAMIC_INSTALL.Checked)
            {
                selectedFlags += System.Convert.ToUInt32(1);
            }

            if (USECUSTOMPROGRESSMSG.Checked)
            {
                selectedFlags += System.Convert.ToUInt32(2);
            }

            // The values run from 2 straight to 16, so no box here produces 4 or 8.
            if (DEFAULT_PROGRAM.Checked)
            {
                selectedFlags += System.Convert.ToUInt32(16);
            }

            if (DISABLEMOMALERTONRUNNING.Checked)
            {
                selectedFlags += System.Convert.ToUInt32(32);
            }

            if (MOMALERTONFAIL.Checked)
            {
                selectedFlags += System.Convert.ToUInt32(64);
            }

            if (RUN_DEPENDANT_ALWAYS.Checked)
            {
                selectedFlags += System.Convert.ToUInt32(128);
            }

            if (WINDOWS_CE.Checked)
            {
                selectedFlags += System.Convert.ToUInt32(256);
            }

            // 512 is not produced by any box here; the values go from 256 to 1024.
            if (COUNTDOWN.Checked)
            {
                selectedFlags += System.Convert.ToUInt32(1024);
            }

            if (FORCERERUN.Checked)
            {
                selectedFlags += System.Convert.ToUInt32(2048);
            }

            if (DISABLED.Checked)
            {
                selectedFlags += System.Convert.ToUInt32(4096);
            }

            if (UNATTENDED.Checked)
            {
                selectedFlags += System.Convert.ToUInt32(8192);
            }

            if (USERCONTEXT.Checked)
            {
                selectedFlags += System.Convert.ToUInt32(16384);
            }

            if (ADMINRIGHTS.Checked)
            {
                selectedFlags += System.Convert.ToUInt32(32768);
            }

            if (EVERYUSER.Checked)
            {
                selectedFlags += System.Convert.ToUInt32(65536);
            }

            if (NOUSERLOGGEDIN.Checked)
            {
                selectedFlags += System.Convert.ToUInt32(131072);
            }

            if (OKTOQUIT.Checked)
            {
                selectedFlags += System.Convert.ToUInt32(262144);
            }

            if (OKTOREBOOT.Checked)
            {
                selectedFlags += System.Convert.ToUInt32(524288);
            }

            if (USEUNCPATH.Checked)
            {
                selectedFlags += System.Convert.ToUInt32(1048576);
            }

            if (PERSISTCONNECTION.Checked)
            {
                selectedFlags += System.Convert.ToUInt32(2097152);
            }

            if (RUNMINIMIZED.Checked)
            {
                selectedFlags += System.Convert.ToUInt32(4194304);
            }

            if (RUNMAXIMIZED.Checked)
            {
                selectedFlags += System.Convert.ToUInt32(8388608);
            }

            if (HIDEWINDOW.Checked)
            {
                selectedFlags += System.Convert.ToUInt32(16777216);
            }

            if (OKTOLOGOFF.Checked)
            {
                selectedFlags += System.Convert.ToUInt32(33554432);
            }

            if (ANY_PLATFORM.Checked)
            {
                // ANY_PLATFORM, SUPPORT_UNINSTALL and SHOW_IN_ARP use bits 27, 29 and 31, so bits
                // 26, 28 and 30 are never set by this method.
                selectedFlags += System.Convert.ToUInt32(134217728);
            }

            if (SUPPORT_UNINSTALL.Checked)
            {
                selectedFlags += System.Convert.ToUInt32(536870912);
            }

            if (SHOW_IN_ARP.Checked)
            {
                // 2147483648 is the top bit, 2^31. Because every value is a distinct power of two,
                // even all 26 boxes ticked sum to less than 2^32, so the uint cannot overflow.
                selectedFlags += System.Convert.ToUInt32(2147483648);
            }

            // Writes the word as decimal text, which ButtonSubmit_Click returns unchanged.
            TextBoxProgramFlag.Text = selectedFlags.ToString();
        }
    }
}
