<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ProgramFlag.aspx.cs" Inherits="GarneRel.UI.Dialogs.ProgramFlag" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Program Flags</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:Label ID="LabelProgramFlag" runat="server" />
        <asp:TextBox ID="TextBoxProgramFlag" runat="server" ReadOnly="true" />
        <telerik:RadButton ID="ButtonSubmit" runat="server" Text="OK" OnClick="ButtonSubmit_Click" />
        <div id="Div1" runat="server">
            <asp:CheckBox ID="AUTHORIZED_DYNAMIC_INSTALL" runat="server" Text="AUTHORIZED_DYNAMIC_INSTALL" AutoPostBack="true" OnCheckedChanged="UpdateFlag" /><br />
            <asp:CheckBox ID="EVERYUSER" runat="server" Text="EVERYUSER" AutoPostBack="true" OnCheckedChanged="UpdateFlag" /><br />
            <asp:CheckBox ID="USECUSTOMPROGRESSMSG" runat="server" Text="USECUSTOMPROGRESSMSG" AutoPostBack="true" OnCheckedChanged="UpdateFlag" /><br />
            <asp:CheckBox ID="NOUSERLOGGEDIN" runat="server" Text="NOUSERLOGGEDIN" AutoPostBack="true" OnCheckedChanged="UpdateFlag" /><br />
            <asp:CheckBox ID="DEFAULT_PROGRAM" runat="server" Text="DEFAULT_PROGRAM" AutoPostBack="true" OnCheckedChanged="UpdateFlag" /><br />
            <asp:CheckBox ID="OKTOQUIT" runat="server" Text="OKTOQUIT" AutoPostBack="true" OnCheckedChanged="UpdateFlag" /><br />
            <asp:CheckBox ID="DISABLEMOMALERTONRUNNING" runat="server" Text="DISABLEMOMALERTONRUNNING" AutoPostBack="true" OnCheckedChanged="UpdateFlag" /><br />
            <asp:CheckBox ID="OKTOREBOOT" runat="server" Text="OKTOREBOOT" AutoPostBack="true" OnCheckedChanged="UpdateFlag" /><br />
            <asp:CheckBox ID="MOMALERTONFAIL" runat="server" Text="MOMALERTONFAIL" AutoPostBack="true" OnCheckedChanged="UpdateFlag" /><br />
            <asp:CheckBox ID="USEUNCPATH" runat="server" Text="USEUNCPATH" AutoPostBack="true" OnCheckedChanged="UpdateFlag" /><br />
            <asp:CheckBox ID="RUN_DEPENDANT_ALWAYS" runat="server" Text="RUN_DEPENDANT_ALWAYS" AutoPostBack="true" OnCheckedChanged="UpdateFlag" /><br />
            <asp:CheckBox ID="PERSISTCONNECTION" runat="server" Text="PERSISTCONNECTION" AutoPostBack="true" OnCheckedChanged="UpdateFlag" /><br />
            <asp:CheckBox ID="WINDOWS_CE" runat="server" Text="WINDOWS_CE" AutoPostBack="true" OnCheckedChanged="UpdateFlag" /><br />
            <asp:CheckBox ID="RUNMINIMIZED" runat="server" Text="RUNMINIMIZED" AutoPostBack="true" OnCheckedChanged="UpdateFlag" /><br />
            <asp:CheckBox ID="COUNTDOWN" runat="server" Text="COUNTDOWN" AutoPostBack="true" OnCheckedChanged="UpdateFlag" /><br />
            <asp:CheckBox ID="RUNMAXIMIZED" runat="server" Text="RUNMAXIMIZED" AutoPostBack="true" OnCheckedChanged="UpdateFlag" /><br />
            <asp:CheckBox ID="DISABLED" runat="server" Text="DISABLED" AutoPostBack="true" OnCheckedChanged="UpdateFlag" /><br />
            <asp:CheckBox ID="HIDEWINDOW" runat="server" Text="HIDEWINDOW" AutoPostBack="true" OnCheckedChanged="UpdateFlag" /><br />
            <asp:CheckBox ID="UNATTENDED" runat="server" Text="UNATTENDED" AutoPostBack="true" OnCheckedChanged="UpdateFlag" /><br />
            <asp:CheckBox ID="OKTOLOGOFF" runat="server" Text="OKTOLOGOFF" AutoPostBack="true" OnCheckedChanged="UpdateFlag" /><br />
            <asp:CheckBox ID="USERCONTEXT" runat="server" Text="USERCONTEXT" AutoPostBack="true" OnCheckedChanged="UpdateFlag" /><br />
            <asp:CheckBox ID="ANY_PLATFORM" runat="server" Text="ANY_PLATFORM" AutoPostBack="true" OnCheckedChanged="UpdateFlag" /><br />
            <asp:CheckBox ID="ADMINRIGHTS" runat="server" Text="ADMINRIGHTS" AutoPostBack="true" OnCheckedChanged="UpdateFlag" /><br />
            <asp:CheckBox ID="SUPPORT_UNINSTALL" runat="server" Text="SUPPORT_UNINSTALL" AutoPostBack="true" OnCheckedChanged="UpdateFlag" /><br />
            <asp:CheckBox ID="FORCERERUN" runat="server" Text="FORCERERUN" AutoPostBack="true" OnCheckedChanged="UpdateFlag" /><br />
            <asp:CheckBox ID="SHOW_IN_ARP" runat="server" Text="SHOW_IN_ARP" AutoPostBack="true" OnCheckedChanged="UpdateFlag" /><br />
        </div>
    </form>
</body>
</html>
