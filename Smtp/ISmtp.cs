using System.Web.Mail;

namespace SYLELIX.Smtp
{
    /// <summary>
    /// Contract for sending mail. Server port, domain, user name and password are write-only, so
    /// callers can set them but cannot read them back through this interface.
    /// </summary>
    public interface ISmtp
    {
        /// <summary>
        /// 设置Mail服务器的端口号
        /// </summary>
        int MailDomainPort { set; }

        /// <summary>
        /// 发送者邮件地址
        /// </summary>
        string From { get; set; }

        /// <summary>
        /// 发送者名字
        /// </summary>
        string FromName { get; set; }

        /// <summary>
        /// 区分邮件是否是 Html
        /// </summary>
        bool Html { get; set; }

        /// <summary>
        /// 邮件主题
        /// </summary>
        string Subject { get; set; }

        /// <summary>
        /// 邮件正文
        /// </summary>
        string Body { get; set; }

        /// <summary>
        /// 邮件域名
        /// </summary>
        string MailDomain { set; }

        /// <summary>
        /// 用户名
        /// </summary>
        string MailServerUserName { set; }

        /// <summary>
        /// 密码
        /// </summary>
        string MailServerPassWord { set; }

        string RecipientName { get; set; }

        /// <summary>
        /// 添加收件人
        /// </summary>
        /// <param name="username"></param>
        /// <returns></returns>
        bool AddRecipient(params string[] username);
        /// <summary>
        /// The outcome comes back only as a bool, so callers have to check the return value.
        /// </summary>
        bool Send();
    }


}
