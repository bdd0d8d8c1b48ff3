<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="DeviceView_AddEdit.aspx.cs" Inherits="GarneRel.UI.Pages.Settings.DeviceView_AddEdit" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadPersistenceManager ID="RadPersistenceManagerDeviceView" runat="server">
        <PersistenceSettings>
            <telerik:PersistenceSetting ControlID="RadGridDevices" />
        </PersistenceSettings>
    </telerik:RadPersistenceManager>
    <table>
        <tr><td><asp:Label ID="LabelNameDesc" runat="server" Text="Name" /></td><td><telerik:RadTextBox ID="RadTextBoxName" runat="server" Width="300px" /></td></tr>
    </table>
    <telerik:RadFilter ID="RadFilterQueryBuilder" runat="server" FilterContainerID="RadGridDevices" ShowApplyButton="false">
        <FieldEditors>
            <telerik:RadFilterTextFieldEditor FieldName="Name" DisplayName="Name" />
            <telerik:RadFilterTextFieldEditor FieldName="State" DisplayName="State" />
            <telerik:RadFilterTextFieldEditor FieldName="OperatingSystem" DisplayName="Operating System" />
            <telerik:RadFilterTextFieldEditor FieldName="Domain" DisplayName="Domain" />
            <telerik:RadFilterTextFieldEditor FieldName="MACAddress" DisplayName="MAC Address" />
        </FieldEditors>
    </telerik:RadFilter>
    <telerik:RadToolBar ID="RadToolBarDevice" runat="server" OnButtonClick="RadToolBarDevice_ButtonClick">
        <Items>
            <telerik:RadToolBarButton Text="Apply filter" Value="filter" />
            <telerik:RadToolBarButton Text="RadComboboxColumnsButton" Value="columns">
                <ItemTemplate>
                    Columns: <telerik:RadComboBox ID="RadComboboxColumns" runat="server" CheckBoxes="true" />
                </ItemTemplate>
            </telerik:RadToolBarButton>
        </Items>
    </telerik:RadToolBar>
    <telerik:RadGrid ID="RadGridDevices" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="20" OnNeedDataSource="RadGridDevices_NeedDataSource">
        <MasterTableView DataKeyNames="Name">
            <Columns>
                <telerik:GridBoundColumn DataField="Name" UniqueName="Name" HeaderText="Name" />
                <telerik:GridBoundColumn DataField="State" UniqueName="State" HeaderText="State" />
                <telerik:GridBoundColumn DataField="ResourceID" UniqueName="ResourceID" HeaderText="Resource ID" />
                <telerik:GridBoundColumn DataField="MdtID" UniqueName="MdtID" HeaderText="MDT ID" />
                <telerik:GridBoundColumn DataField="OperatingSystem" UniqueName="os" HeaderText="Operating System" />
                <telerik:GridBoundColumn DataField="Domain" UniqueName="Domain" HeaderText="Domain" />
                <telerik:GridBoundColumn DataField="MACAddress" UniqueName="macAddress" HeaderText="MAC Address" />
                <telerik:GridBoundColumn DataField="SMBIOSGUID" UniqueName="smbios" HeaderText="BIOS GUID" />
                <telerik:GridBoundColumn DataField="CMCreationDate" UniqueName="CMCreationDate" HeaderText="Registered" />
                <telerik:GridBoundColumn DataField="Id" UniqueName="ID" HeaderText="ID" Display="false" />
            </Columns>
        </MasterTableView>
    </telerik:RadGrid>
    <telerik:RadButton ID="RadButtonSave" runat="server" Text="Save" OnClick="RadButtonSave_Click" />
    <telerik:RadButton ID="RadButtonClose" runat="server" Text="Close" OnClick="RadButtonClose_Click" />
</asp:Content>
