<%@ WebService Language="C#" CodeBehind="SoftwareOrder.asmx.cs" Class="GarneRel.UI.Webservice.SoftwareOrder" %>
