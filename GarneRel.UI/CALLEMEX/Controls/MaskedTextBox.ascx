<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="MaskedTextBox.cs" Inherits="CALLEMEX.Controls.MaskedTextBox" %>
<asp:TextBox ID="TextBoxMaskedInput" runat="server" />
