<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="PermissionFlag.aspx.cs" Inherits="GarneRel.UI.Dialogs.PermissionFlag" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Permission Flag</title>
</head>
<body>
    <form id="form1" runat="server">
        <div id="Div1" runat="server">
            <asp:Label ID="LabelPermissionFlag" runat="server" />
            <asp:TextBox ID="TextBoxPermissionFlag" runat="server" ReadOnly="true" />
        </div>
        <asp:CheckBoxList ID="CheckBoxListFlags" runat="server" AutoPostBack="true" OnSelectedIndexChanged="CheckBoxListFlags_SelectedIndexChanged" />
        <telerik:RadButton ID="ButtonSubmit" runat="server" Text="OK" OnClick="ButtonSubmit_Click" />
    </form>
</body>
</html>
