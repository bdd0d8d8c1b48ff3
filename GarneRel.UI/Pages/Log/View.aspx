<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="View.aspx.cs" Inherits="GarneRel.UI.Pages.Log.View" MasterPageFile="~/Page.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadCodeBlock ID="RadCodeBlockLogView" runat="server">
        <script type="text/javascript">
            function OnClientClose() { __doPostBack('', ''); }
        </script>
    </telerik:RadCodeBlock>
    <telerik:RadAjaxManagerProxy ID="RadAjaxManagerLogView" runat="server" />
    <telerik:RadAjaxLoadingPanel ID="RadAjaxLoadingPanelLog" runat="server" />
    <telerik:RadSplitter ID="RadSplitterComputerList" runat="server" Orientation="Horizontal">
        <telerik:RadPane ID="RadPaneComputerListUpper" runat="server">
            <telerik:RadToolBar ID="RadToolBar1" runat="server" OnButtonClick="RadToolBar1_ButtonClick">
                <Items>
                    <telerik:RadToolBarButton Text="RadComboBoxCategoryButton">
                        <ItemTemplate>
                            Category
                            <telerik:RadComboBox ID="RadComboBoxCategory" runat="server" AutoPostBack="true" OnSelectedIndexChanged="RadComboBoxCategory_SelectedIndexChanged">
                                <Items>
                                    <telerik:RadComboBoxItem Text="All" Value="All" />
                                    <telerik:RadComboBoxItem Text="Software" Value="Software" />
                                    <telerik:RadComboBoxItem Text="Distribution" Value="Distribution" />
                                    <telerik:RadComboBoxItem Text="OSD" Value="OSD" />
                                    <telerik:RadComboBoxItem Text="MDTRole" Value="MDTRole" />
                                    <telerik:RadComboBoxItem Text="TaskSequence" Value="TaskSequence" />
                                    <telerik:RadComboBoxItem Text="Reports" Value="Reports" />
                                    <telerik:RadComboBoxItem Text="System" Value="System" />
                                    <telerik:RadComboBoxItem Text="Other" Value="Other" />
                                </Items>
                            </telerik:RadComboBox>
                        </ItemTemplate>
                    </telerik:RadToolBarButton>
                    <telerik:RadToolBarButton Text="RadComboBoxLogEntryAmountButton">
                        <ItemTemplate>
                            Entries
                            <telerik:RadComboBox ID="RadComboBoxLogEntryAmount" runat="server" AutoPostBack="true" OnSelectedIndexChanged="RadComboBoxLogEntryAmount_SelectedIndexChanged" />
                        </ItemTemplate>
                    </telerik:RadToolBarButton>
                    <telerik:RadToolBarButton Text="RadTextBoxSearchTextButton">
                        <ItemTemplate>
                            <telerik:RadTextBox ID="RadTextBoxSearchText" runat="server" EmptyMessage="Search messages" AutoPostBack="true" OnTextChanged="RadTextBoxSearchText_TextChanged" />
                        </ItemTemplate>
                    </telerik:RadToolBarButton>
                    <telerik:RadToolBarDropDown ID="RadToolBarDropDownPicker" Text="Date range">
                        <Buttons>
                            <telerik:RadToolBarButton Value="DateFrom">
                                <ItemTemplate>From <telerik:RadDateTimePicker ID="RadDateTimePickerSearchFrom" runat="server" /></ItemTemplate>
                            </telerik:RadToolBarButton>
                            <telerik:RadToolBarButton Value="DateTo">
                                <ItemTemplate>To <telerik:RadDateTimePicker ID="RadDateTimePickerSearchTo" runat="server" /></ItemTemplate>
                            </telerik:RadToolBarButton>
                        </Buttons>
                    </telerik:RadToolBarDropDown>
                    <telerik:RadToolBarButton Text="Find" Value="Find" />
                    <telerik:RadToolBarButton Text="Refresh" Value="Rebind" />
                    <telerik:RadToolBarButton Text="Export" Value="Export" />
                    <telerik:RadToolBarButton Text="Clean Up" Value="Cleanup" />
                </Items>
            </telerik:RadToolBar>
            <telerik:RadButton ID="RadButtonCSV" runat="server" Text="CSV" OnClick="RadButtonCSV_Click" />
            <telerik:RadGrid ID="RadGridLog" runat="server" AutoGenerateColumns="false" AllowPaging="true" PageSize="50" AllowSorting="true" OnNeedDataSource="RadGridLog_NeedDataSource" OnItemDataBound="RadGridLog_ItemDataBound">
                <MasterTableView DataKeyNames="ID" NoMasterRecordsText="No events.">
                    <Columns>
                        <telerik:GridTemplateColumn UniqueName="threadLink" HeaderText="">
                            <ItemTemplate>
                                <asp:ImageButton ID="ImageButtonDetails" runat="server" AlternateText="Details" ToolTip="Thread details" CommandArgument='<%# Eval("ThreadID") %>' OnClick="ImageButtonDetails_Click" />
                            </ItemTemplate>
                        </telerik:GridTemplateColumn>
                        <telerik:GridBoundColumn DataField="CreatedDate" HeaderText="Date" UniqueName="CreatedDate" />
                        <telerik:GridBoundColumn DataField="Level" HeaderText="Level" UniqueName="Level" />
                        <telerik:GridBoundColumn DataField="LogType" HeaderText="Type" UniqueName="LogType" />
                        <telerik:GridBoundColumn DataField="Message" HeaderText="Message" UniqueName="Message" />
                        <telerik:GridBoundColumn DataField="Username" HeaderText="User" UniqueName="UserName" />
                        <telerik:GridBoundColumn DataField="ThreadFunction" HeaderText="Function" UniqueName="ThreadFunction" />
                        <telerik:GridBoundColumn DataField="Origin" HeaderText="Origin" UniqueName="Origin" />
                        <telerik:GridBoundColumn DataField="ID" HeaderText="ID" UniqueName="ID" />
                    </Columns>
                </MasterTableView>
            </telerik:RadGrid>
        </telerik:RadPane>
    </telerik:RadSplitter>
</asp:Content>
