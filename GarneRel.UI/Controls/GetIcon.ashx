<%@ WebHandler Language="C#" CodeBehind="GetIcon.ashx.cs" Class="GarneRel.UI.Controls.GetIcon" %>
