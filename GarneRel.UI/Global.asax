<%@ Application Language="C#" CodeBehind="Pages/Global.asax.cs" Inherits="GarneRel.UI.Pages.Global" %>
