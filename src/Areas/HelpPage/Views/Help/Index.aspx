<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<%@ Import Namespace="System.Web.Http.Description" %>
<%@ Import Namespace="NordeFen.UnattendedWeighing.Web.API.Areas.HelpPage" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title><%: ViewBag.Title %></title></head>
<body>
<h1>ASP.NET Web API Help Page</h1>
<table>
<tr><th>API</th><th>Description</th></tr>
<% foreach (var api in (System.Collections.Generic.IEnumerable<ApiDescription>)Model) { %>
<tr><td><a href="<%: Url.Content("~/Help/Api/" + api.GetFriendlyId()) %>"><%: api.HttpMethod.Method %> <%: api.RelativePath %></a></td><td><%: api.Documentation %></td></tr>
<% } %>
</table>
</body>
</html>
