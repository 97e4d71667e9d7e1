<%@ Page Language="C#" %><%@ Import Namespace="SYLELIX.Components" %><%
new FileUtility().transHtml("page.aspx?name=" + Server.UrlEncode(Request.QueryString["name"]), Request.PhysicalApplicationPath + "static.html");
%><a href="static.html">static.html</a>
