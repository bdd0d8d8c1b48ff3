<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="default.aspx.cs" Inherits="GarneRel.UI.Pages.ServiceWindow.Default" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Service Windows</title>
</head>
<body>
    <form id="form1" runat="server">
    </form>
</body>
</html>
