<%@ Page Language="C#" %><%@ Import Namespace="SYLELIX.Components" %><%
FileUtility.ResponseFile(Request, Response, "sample.txt", Request.PhysicalApplicationPath + "sample.txt", 102400);
%>