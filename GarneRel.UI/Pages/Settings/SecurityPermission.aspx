<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="SecurityPermission.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.SecurityPermission" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadGrid ID="RadGridDefault" runat="server" AutoGenerateColumns="false" OnNeedDataSource="RadGridDefault_NeedDataSource">
        <MasterTableView>
            <Columns>
                <telerik:GridBoundColumn DataField="Id" HeaderText="Value" UniqueName="ID" />
                <telerik:GridBoundColumn DataField="Name" HeaderText="Permission" UniqueName="Name" />
            </Columns>
        </MasterTableView>
    </telerik:RadGrid>
</asp:Content>
