<%@ Page Language="C#" %><html><body>Hello <%= Server.HtmlEncode(Request.QueryString["name"]) %></body></html>
