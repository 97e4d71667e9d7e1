<%@ Page Language="C#" ContentType="text/plain" %><%@ Import Namespace="SYLELIX.Components" %><%
foreach (System.Data.DataRow row in FileUtility.UpFile(Request.PhysicalApplicationPath + "up/", 5, 1, ".txt|.jpg").Rows)
    Response.Write(row["realPath"] + "\t" + row["fileName"] + "\n");
%>
