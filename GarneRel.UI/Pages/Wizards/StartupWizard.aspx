<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="StartupWizard.aspx.cs" Inherits="GarneRel.UI.Pages.Wizards.StartupWizard" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <title>Configuration Wizard</title>
    <script type="text/javascript">
        function CloseWindow() { (window.top || window).location.href = "/"; }
    </script>
</head>
<body>
    <form id="form1" runat="server">
        <telerik:RadScriptManager ID="RadScriptManager_Startup" runat="server" />
        <telerik:RadAjaxManager ID="RadAjaxManager_Startup" runat="server" />
        <telerik:RadFormDecorator ID="RadFormDecorator_Global" runat="server" />
        <telerik:RadNotification ID="RadNotification_startup" runat="server" />
        <h2><asp:Label ID="LabelHeader" runat="server" /></h2>
        <asp:Wizard ID="WizardStartup" runat="server" DisplaySideBar="false"
            OnNextButtonClick="startupWizard_NextButtonClick"
            OnPreviousButtonClick="startupWizard_PrevButtonClick"
            OnFinishButtonClick="startupWizard_FinishButtonClick">
            <WizardSteps>
                <asp:WizardStep ID="Welcome" runat="server" Title="Welcome">
                    <p>This wizard configures the license, the database connections and the administrators group of the portal.</p>
                </asp:WizardStep>
                <asp:WizardStep ID="License" runat="server" Title="License">
                    <p>License key</p>
                    <telerik:RadTextBox ID="TextBoxLicense" runat="server" Width="300px" />
                    <telerik:RadButton ID="ButtonValidate" runat="server" Text="Validate" OnClick="ButtonValidate_Click" />
                </asp:WizardStep>
                <asp:WizardStep ID="PortalDb" runat="server" Title="SQL Server">
                    <table>
                        <tr><td>SQL Server</td><td><telerik:RadTextBox ID="TextBoxServer" runat="server" /></td></tr>
                        <tr><td>Database</td><td><telerik:RadTextBox ID="TextBoxDatabase" runat="server" /></td></tr>
                        <tr><td>Authentication</td><td>
                            <telerik:RadComboBox ID="RadComboAuthMode_Boost" runat="server" AutoPostBack="true" OnSelectedIndexChanged="RadComboAuthMove_Boost_SelectionChanged">
                                <Items>
                                    <telerik:RadComboBoxItem Text="Windows" Value="Windows" />
                                    <telerik:RadComboBoxItem Text="SQL" Value="SQL" />
                                </Items>
                            </telerik:RadComboBox></td></tr>
                        <tr><td><asp:Label ID="label_sqlUser_Boost" runat="server" Text="User name" /></td><td><telerik:RadTextBox ID="TextBoxSQLUser_Boost" runat="server" /></td></tr>
                        <tr><td><asp:Label ID="label_sqlPass_Boost" runat="server" Text="Password" /></td><td><telerik:RadTextBox ID="TextBoxDatabasePassword_Boost" runat="server" TextMode="Password" /></td></tr>
                    </table>
                    <telerik:RadButton ID="buttonTestCon" runat="server" Text="Test connection" OnClick="TestConnection_Click" />
                </asp:WizardStep>
                <asp:WizardStep ID="ConfigMgr" runat="server" Title="ConfigMgr">
                    <table>
                        <tr><td>Site server</td><td><telerik:RadTextBox ID="TextBoxSCCMServer" runat="server" />
                            <telerik:RadButton ID="RadButton1" runat="server" Text="Test connection" OnClick="buttonTestSccmCon_Click" /></td></tr>
                        <tr><td>SQL Server</td><td><telerik:RadTextBox ID="TextBoxSCCMSQLServer" runat="server" /></td></tr>
                        <tr><td>Database</td><td><telerik:RadTextBox ID="TextBoxSCCMDbName" runat="server" /></td></tr>
                        <tr><td>Authentication</td><td>
                            <telerik:RadComboBox ID="RadComboAuthMode_SCCM" runat="server" AutoPostBack="true" OnSelectedIndexChanged="RadComboAuthMove_SCCM_SelectionChanged">
                                <Items>
                                    <telerik:RadComboBoxItem Text="Windows" Value="Windows" />
                                    <telerik:RadComboBoxItem Text="SQL" Value="SQL" />
                                </Items>
                            </telerik:RadComboBox></td></tr>
                        <tr><td><asp:Label ID="label_sqlUser_SCCM" runat="server" Text="User name" /></td><td><telerik:RadTextBox ID="TextBoxSCCMDbUsername" runat="server" /></td></tr>
                        <tr><td><asp:Label ID="label_sqlPass_SCCM" runat="server" Text="Password" /></td><td><telerik:RadTextBox ID="TextBoxSCCMDbPassword" runat="server" TextMode="Password" /></td></tr>
                    </table>
                    <telerik:RadButton ID="RadButtonSCCMDB" runat="server" Text="Test database connection" OnClick="TestConnection_Click" />
                </asp:WizardStep>
                <asp:WizardStep ID="WizardStepMDT" runat="server" Title="MDT Database">
                    <asp:CheckBox ID="CheckBoxMDT" runat="server" Text="Use MDT" />
                    <table>
                        <tr><td>SQL Server</td><td><telerik:RadTextBox ID="RadTextBoxMDTSQLServer" runat="server" /></td></tr>
                        <tr><td>Database</td><td><telerik:RadTextBox ID="RadTextBoxMDTDatabase" runat="server" /></td></tr>
                        <tr><td>Authentication</td><td>
                            <telerik:RadComboBox ID="RadComboBoxMDTAuthMode" runat="server" AutoPostBack="true" OnSelectedIndexChanged="RadComboBoxMDTAuthMode_SelectedIndexChanged">
                                <Items>
                                    <telerik:RadComboBoxItem Text="Windows" Value="Windows" />
                                    <telerik:RadComboBoxItem Text="SQL" Value="SQL" />
                                </Items>
                            </telerik:RadComboBox></td></tr>
                        <tr><td><asp:Label ID="labelMDTDBUser" runat="server" Text="User name" /></td><td><telerik:RadTextBox ID="RadTextBoxMDTDbUser" runat="server" /></td></tr>
                        <tr><td><asp:Label ID="labelMDTDbPassword" runat="server" Text="Password" /></td><td><telerik:RadTextBox ID="RadTextBoxMDTDBPassword" runat="server" TextMode="Password" /></td></tr>
                    </table>
                    <telerik:RadButton ID="RadButtonMDTConnTest" runat="server" Text="Test connection" OnClick="TestConnection_Click" />
                </asp:WizardStep>
                <asp:WizardStep ID="Admin" runat="server" Title="Administrators Group">
                    <p>Administrators group (separate several with , or ;)</p>
                    <telerik:RadTextBox ID="RadTextBoxAdminGroup" runat="server" Width="300px" />
                    <telerik:RadButton ID="buttonValidateADGroup" runat="server" Text="Validate" OnClick="buttonValidateADGroup_Click" />
                </asp:WizardStep>
                <asp:WizardStep ID="Finish" runat="server" Title="Finish">
                    <p>Create or update the portal database tables, then click Finish to save the configuration.</p>
                    <telerik:RadButton ID="ButtonRunDBScripts" runat="server" Text="Run database scripts" OnClick="ButtonRunDBScriptsClick" />
                </asp:WizardStep>
            </WizardSteps>
        </asp:Wizard>
    </form>
</body>
</html>
