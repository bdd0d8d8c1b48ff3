<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="SessionExpired.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.SessionExpired" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Session expired</title>
</head>
<body>
    <form id="form1" runat="server">
        <p>Your session has expired.</p>
        <asp:Button ID="Button1" runat="server" Text="Continue" PostBackUrl="~/Default.aspx" />
    </form>
</body>
</html>
