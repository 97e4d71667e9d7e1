<%@ Page Language="C#" ContentType="text/plain" %><%@ Import Namespace="SYLELIX.Smtp" %><%
ISmtp mail = ServiceFactory.GetService<ISmtp>();
mail.MailDomain = ConfigurationManager.AppSettings["MailDomain"];
mail.MailDomainPort = int.Parse(ConfigurationManager.AppSettings["MailDomainPort"]);
mail.From = "site@example.com";
mail.AddRecipient(Request.QueryString["to"]);
mail.Subject = Request.QueryString["subject"];
mail.Body = Request.QueryString["body"];
Response.Write(mail.Send());
%>
