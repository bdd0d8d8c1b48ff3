namespace GarneRel.UI.Dialogs
{
    public partial class ProgramFlag
    {
        protected global::System.Web.UI.WebControls.Label LabelProgramFlag;

        protected global::System.Web.UI.WebControls.TextBox TextBoxProgramFlag;

        protected global::Telerik.Web.UI.RadButton ButtonSubmit;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl Div1;

        protected global::System.Web.UI.WebControls.CheckBox AUTHORIZED_DYNAMIC_INSTALL;

        protected global::System.Web.UI.WebControls.CheckBox EVERYUSER;

        protected global::System.Web.UI.WebControls.CheckBox USECUSTOMPROGRESSMSG;

        protected global::System.Web.UI.WebControls.CheckBox NOUSERLOGGEDIN;

        protected global::System.Web.UI.WebControls.CheckBox DEFAULT_PROGRAM;

        protected global::System.Web.UI.WebControls.CheckBox OKTOQUIT;

        protected global::System.Web.UI.WebControls.CheckBox DISABLEMOMALERTONRUNNING;

        protected global::System.Web.UI.WebControls.CheckBox OKTOREBOOT;

        protected global::System.Web.UI.WebControls.CheckBox MOMALERTONFAIL;

        protected global::System.Web.UI.WebControls.CheckBox USEUNCPATH;

        protected global::System.Web.UI.WebControls.CheckBox RUN_DEPENDANT_ALWAYS;

        protected global::System.Web.UI.WebControls.CheckBox PERSISTCONNECTION;

        protected global::System.Web.UI.WebControls.CheckBox WINDOWS_CE;

        protected global::System.Web.UI.WebControls.CheckBox RUNMINIMIZED;

        protected global::System.Web.UI.WebControls.CheckBox COUNTDOWN;

        protected global::System.Web.UI.WebControls.CheckBox RUNMAXIMIZED;

        protected global::System.Web.UI.WebControls.CheckBox DISABLED;

        protected global::System.Web.UI.WebControls.CheckBox HIDEWINDOW;

        protected global::System.Web.UI.WebControls.CheckBox UNATTENDED;

        protected global::System.Web.UI.WebControls.CheckBox OKTOLOGOFF;

        protected global::System.Web.UI.WebControls.CheckBox USERCONTEXT;

        protected global::System.Web.UI.WebControls.CheckBox ANY_PLATFORM;

        protected global::System.Web.UI.WebControls.CheckBox ADMINRIGHTS;

        protected global::System.Web.UI.WebControls.CheckBox SUPPORT_UNINSTALL;

        protected global::System.Web.UI.WebControls.CheckBox FORCERERUN;

        protected global::System.Web.UI.WebControls.CheckBox SHOW_IN_ARP;
    }
}
