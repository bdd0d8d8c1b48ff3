<%@ WebService Language="C#" CodeBehind="InstancePermissions.asmx.cs" Class="GarneRel.UI.Webservice.InstancePermissions" %>
