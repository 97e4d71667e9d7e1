/*
 * Sends a real message through the factory's ISmtp to a local SMTP server and inspects the file
 * that appears in its Maildir. A second test sends to a port with no server. Mail builds the same
 * message for both tests. Decode turns base64 encoded-word headers back into text so the non-ASCII
 * subject can be compared.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using SYLELIX.Smtp;
using Xunit;

public class MailTests
{
    // The Maildir of the aiosmtpd server that example/start runs on 127.0.0.1:2525.
    static readonly string Maildir = Path.Combine(Site.Folder, "mail", "new");

    static ISmtp Mail(int port)
    {
        // The registered ISmtp is tested, not a specific class.
        ISmtp mail = ServiceFactory.GetService<ISmtp>();
        mail.MailDomain = "127.0.0.1";
        mail.MailDomainPort = port;
        mail.From = "sender@example.com";
        mail.FromName = "Sender";
        mail.RecipientName = "Team";
        mail.Subject = "测试邮件";
        mail.Body = "<p>你好，世界</p>";
        mail.Html = true;
        mail.AddRecipient("one@example.com", "two@example.com");
        return mail;
    }

    static string Decode(string text)
    {
        // Each =?utf-8?B?...?= word and the whitespace after it is replaced by its decoded UTF-8
        // text, so a subject split across folded words joins back into one string.
        return Regex.Replace(text, @"=\?utf-8\?B\?([^?]*)\?=\s*", m => Encoding.UTF8.GetString(Convert.FromBase64String(m.Groups[1].Value)), RegexOptions.IgnoreCase);
    }

    [Fact]
    public void FactoryMailReachesServer()
    {
        // Taking a snapshot first lets the set difference find the new file, and exactly one new
        // file must appear.
        var before = Directory.GetFiles(Maildir);
        Assert.True(Mail(2525).Send());

        string text = File.ReadAllText(Directory.GetFiles(Maildir).Except(before).Single());
        Assert.Contains("From: \"Sender\" <sender@example.com>", text);
        Assert.Matches("To: \"Team\" <one@example.com>,\\s+\"Team\" <two@example.com>", text);
        Assert.Contains("Subject: 测试邮件", Decode(text));
        Assert.Contains("Content-Type: text/html", text);
        // The blank line ends the headers, so the HTML body has to follow unencoded.
        Assert.Contains("\n\n<p>你好，世界</p>", text);
    }

    [Fact]
    public void SendFailsWithoutServer()
    {
        // Expects nothing to listen on port 2599, so the connection failure surfaces as false.
        Assert.False(Mail(2599).Send());
    }
}
