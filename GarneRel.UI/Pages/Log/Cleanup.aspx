<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Cleanup.aspx.cs" Inherits="GarneRel.UI.Pages.Log.Cleanup" MasterPageFile="~/Dialog.Master" %>
<asp:Content ID="ContentMain" ContentPlaceHolderID="Content" runat="server">
    <telerik:RadCodeBlock ID="RadCodeBlockCleanLog" runat="server" />
    <asp:Label ID="LabelDesc" runat="server" Text="Delete the event log entries older than the selected date." />
    <telerik:RadCalendar ID="RadCalendarLog" runat="server" />
    <asp:CheckBox ID="CheckBoxDebugOnly" runat="server" Text="Only debug entries" />
    <telerik:RadButton ID="RadButtonOK" runat="server" Text="Clean Up" OnClick="RadButtonOK_Click" />
    <telerik:RadButton ID="RadButtonCancel" runat="server" Text="Cancel" OnClick="RadButtonCancel_Click" />
</asp:Content>
