<%@ WebService Language="C#" CodeBehind="DistSelection.asmx.cs" Class="GarneRel.UI.Webservice.DistSelection" %>
