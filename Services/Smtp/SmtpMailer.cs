/*
 * Builds one mail message with the System.Web.Mail API and sends it, after the caller has set its
 * properties and added recipients. AddRecipient collects addresses in a list. Send joins that list
 * into the To header and gives every address the same RecipientName display name. The port and the
 * optional login go into CDO configuration fields on the message, and the server goes into the
 * static SmtpMail.SmtpServer. Send reports success as a bool instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.Mail;

namespace SYLELIX.Smtp
{
    /// <summary>
    /// 通过 System.Web.Mail 发送邮件
    /// </summary>
    public class SmtpMailer : ISmtp
    {
        private const string Cdo = "http://schemas.microsoft.com/cdo/configuration/";
        /// <summary>
        /// Nothing clears this list, so a second Send goes to the same addresses plus any added
        /// since.
        /// </summary>
        private readonly List<string> recipients = new List<string>();
        private string mailDomain;
        /// <summary>
        /// Stays 25 unless MailDomainPort is set.
        /// </summary>
        private int mailDomainPort = 25;
        private string userName;
        private string passWord;

        public int MailDomainPort { set { mailDomainPort = value; } }
        public string From { get; set; }
        public string FromName { get; set; }
        public bool Html { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public string MailDomain { set { mailDomain = value; } }
        public string MailServerUserName { set { userName = value; } }
        public string MailServerPassWord { set { passWord = value; } }
        public string RecipientName { get; set; }

        public bool AddRecipient(params string[] username)
        {
            // A null or empty argument list adds nothing and returns false; null entries inside
            // the array are not checked.
            if (username == null || username.Length == 0)
                return false;
            recipients.AddRange(username);
            return true;
        }

        private static string Address(string name, string address)
        {
            return string.IsNullOrEmpty(name) ? address : "\"" + name + "\" <" + address + ">";
        }

        public bool Send()
        {
            if (recipients.Count == 0)
                return false;
            MailMessage message = new MailMessage();
            message.From = Address(FromName, From);
            // Two recipients with RecipientName Team become two "Team" <address> entries separated
            // by a semicolon.
            message.To = string.Join(";", recipients.ConvertAll(r => Address(RecipientName, r)));
            message.Subject = Subject;
            message.Body = Body;
            message.BodyFormat = Html ? MailFormat.Html : MailFormat.Text;
            message.BodyEncoding = Encoding.UTF8;
            message.Fields[Cdo + "smtpserverport"] = mailDomainPort;
            // Authentication fields are set only when a user name was given, and the stored
            // password is passed as is.
            if (!string.IsNullOrEmpty(userName))
            {
                message.Fields[Cdo + "smtpauthenticate"] = 1;
                message.Fields[Cdo + "sendusername"] = userName;
                message.Fields[Cdo + "sendpassword"] = passWord;
            }
            try
            {
                // SmtpServer is static, so it applies to every message sent through SmtpMail in
                // the process.
                SmtpMail.SmtpServer = mailDomain;
                SmtpMail.Send(message);
                return true;
            }
            catch (Exception)
            {
                // Every exception, from connecting or sending, is turned into false.
                return false;
            }
        }
    }
}
