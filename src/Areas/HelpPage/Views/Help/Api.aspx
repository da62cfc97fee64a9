<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<%@ Import Namespace="System.Web.Http.Description" %>
<% var api = (ApiDescription)Model; %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title><%: ViewBag.Title %></title></head>
<body>
<p><a href="<%: Url.Content("~/Help") %>">Help Page Home</a></p>
<h1><%: api.HttpMethod.Method %> <%: api.RelativePath %></h1>
<p><%: api.Documentation %></p>
<h2>Parameters</h2>
<table>
<tr><th>Name</th><th>Type</th><th>Source</th></tr>
<% foreach (var p in api.ParameterDescriptions) { %>
<tr><td><%: p.Name %></td><td><%: p.ParameterDescriptor == null ? "" : p.ParameterDescriptor.ParameterType.Name %></td><td><%: p.Source %></td></tr>
<% } %>
</table>
</body>
</html>
