<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="PermissionView.aspx.cs" Inherits="GarneRel.UI.Dialogs.PermissionView" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>Permissions</title>
</head>
<body>
    <form id="form1" runat="server">
        <telerik:RadGrid ID="RadGridDefault" runat="server" AutoGenerateColumns="false" OnItemDataBound="RadGridDefault_ItemDataBound">
            <MasterTableView NoMasterRecordsText="No security groups.">
                <Columns>
                    <telerik:GridBoundColumn DataField="Name" HeaderText="Security Group" UniqueName="Name" />
                    <telerik:GridBoundColumn DataField="Roles" HeaderText="Members" UniqueName="Roles" />
                    <telerik:GridBoundColumn HeaderText="Class Permissions" UniqueName="ClassPermissions" />
                    <telerik:GridBoundColumn HeaderText="Page Permissions" UniqueName="PagePermissions" />
                </Columns>
            </MasterTableView>
        </telerik:RadGrid>
    </form>
</body>
</html>
