<%@ WebService Language="C#" CodeBehind="Notification.asmx.cs" Class="GarneRel.UI.Webservice.Notification" %>
