<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Wizards/Default.aspx.cs" Inherits="GarneRel.UI._Setup.Wizards.Default" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Setup</title>
</head>
<body>
    <form id="form1" runat="server">
        <telerik:RadScriptManager ID="RadScriptManager1" runat="server" />
        <telerik:RadBinaryImage ID="RadBinaryImageLogo" runat="server" AlternateText="" />
        <telerik:RadWindowManager ID="RadWindowManagerWizard" runat="server">
            <Windows>
                <telerik:RadWindow ID="RadWindowWizard" runat="server" Title="Configuration Wizard" NavigateUrl="~/Pages/Wizards/StartupWizard.aspx" VisibleOnPageLoad="true" Modal="true" Width="800px" Height="600px" />
            </Windows>
        </telerik:RadWindowManager>
    </form>
</body>
</html>
