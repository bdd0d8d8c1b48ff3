<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="ServiceDetailsForm.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.ServiceDetailsForm" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Hosted Services</title>
</head>
<body>
    <form id="form1" runat="server">
        <asp:ScriptManager ID="ScriptManager2" runat="server" />
        <telerik:RadFormDecorator ID="RadFormDecorator1" runat="server" />
        <h3><asp:Label ID="HeadLine" runat="server" /></h3>
        <telerik:RadGrid ID="HostedServicesGrid" runat="server" AutoGenerateColumns="false">
            <MasterTableView>
                <Columns>
                    <telerik:GridBoundColumn DataField="Id" HeaderText="ID" UniqueName="ID" />
                    <telerik:GridBoundColumn DataField="Name" HeaderText="Name" UniqueName="Name" />
                    <telerik:GridBoundColumn DataField="Version" HeaderText="Version" UniqueName="Version" />
                    <telerik:GridBoundColumn DataField="ProductVersion" HeaderText="Product version" UniqueName="ProductVersion" />
                    <telerik:GridBoundColumn DataField="Endpoint" HeaderText="Endpoint" UniqueName="Endpoint" />
                </Columns>
            </MasterTableView>
        </telerik:RadGrid>
    </form>
</body>
</html>
