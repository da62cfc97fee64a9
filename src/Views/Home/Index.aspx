<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title><%: ViewBag.Title %></title></head>
<body>
<h1><%: ViewBag.Title %></h1>
<p>无人值守称重服务 Web API。<a href="<%: Url.Content("~/Help") %>">API</a></p>
</body>
</html>
