<%@ Application Codebehind="Global.asax.cs" Inherits="NordeFen.UnattendedWeighing.Web.API.WebApiApplication" Language="C#" %>
