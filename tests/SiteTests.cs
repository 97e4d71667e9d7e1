/*
 * Drives the upload, download and static-page jobs with HTTP requests to the running example site,
 * then checks the files those jobs leave in the site folder. Upload posts multipart form data with
 * every file under the field name "file" and returns the response text, which lists one saved file
 * per line. All tests share one HttpClient. Guid-based names keep each test's files apart from
 * earlier runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

// The web jobs, called through the running example site as a user calls them.
public class SiteTests
{
    static readonly HttpClient Client = new HttpClient { BaseAddress = new Uri(Site.Url) };
    /// <summary>
    /// The upload page saves into this folder, and each response row begins with a path under it.
    /// </summary>
    static readonly string Up = Path.Combine(Site.Folder, "up");

    static async Task<string> Upload(params Tuple<string, string>[] files)
    {
        var form = new MultipartFormDataContent();
        foreach (var file in files)
            form.Add(new ByteArrayContent(Encoding.UTF8.GetBytes(file.Item2)), "file", file.Item1);
        return await (await Client.PostAsync("upload.aspx", form)).Content.ReadAsStringAsync();
    }

    [Fact]
    public async Task UpFileSavesAndListsFiles()
    {
        string stem = Guid.NewGuid().ToString("N");
        string[][] sent = { new[] { "a", ".txt", "first" }, new[] { "b", ".jpg", new string('y', 1000) } };
        // Each entry holds a name suffix, an extension and the content; the second file is 1000
        // bytes.
        string[] rows = (await Upload(sent.Select(f => Tuple.Create(stem + f[0] + f[1], f[2])).ToArray()))
            .Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

        Assert.Equal(2, rows.Length);
        for (int i = 0; i < 2; i++)
        {
            string name = stem + sent[i][0];
            // A row is the saved path, a tab and the original name. The saved name gets a number
            // in parentheses before the extension, so stem+"a" with ".txt" matches
            // Up/<stem>a(123).txt.
            Assert.Matches("^" + Regex.Escape(Up) + "/" + name + @"\(\d+\)\" + sent[i][1] + "\t" + name + sent[i][1] + "$", rows[i]);
            // The saved file must hold exactly the text sent.
            Assert.Equal(sent[i][2], File.ReadAllText(rows[i].Split('\t')[0]));
        }
    }

    [Theory]
    [InlineData("a.exe", 10)]
    [InlineData("a.txt", 2000)]
    [InlineData("a.aspx.txt", 10)]
    public async Task UpFileRefusesFile(string name, int size)
    {
        string stem = Guid.NewGuid().ToString("N");
        // The three cases differ by extension, size or an inner .aspx. Each must give an empty
        // response and leave no file starting with the stem.
        Assert.Equal("", (await Upload(Tuple.Create(stem + name, new string('x', size)))).Trim());
        Assert.Empty(Directory.GetFiles(Up, stem + "*"));
    }

    [Fact]
    public async Task ResponseFileSendsWholeFileAndRange()
    {
        byte[] file = File.ReadAllBytes(Path.Combine(Site.Folder, "sample.txt"));
        var whole = await Client.GetAsync("download.aspx");
        Assert.Equal(HttpStatusCode.OK, whole.StatusCode);
        // Without a Range header the page answers 200 with the whole sample file.
        Assert.Equal(file, await whole.Content.ReadAsByteArrayAsync());

        var request = new HttpRequestMessage(HttpMethod.Get, "download.aspx");
        // An open-ended range from byte 10 expects 206 and Content-Range bytes 10-(n-1)/n, so a
        // 50-byte file gives bytes 10-49/50 and its last 40 bytes.
        request.Headers.Add("Range", "bytes=10-");
        var rest = await Client.SendAsync(request);
        Assert.Equal(HttpStatusCode.PartialContent, rest.StatusCode);
        Assert.Equal("bytes 10-" + (file.Length - 1) + "/" + file.Length, rest.Content.Headers.ContentRange.ToString());
        Assert.Equal(file.Skip(10).ToArray(), await rest.Content.ReadAsByteArrayAsync());
    }

    [Fact]
    public async Task TransHtmlWritesPageOutput()
    {
        string name = Guid.NewGuid().ToString("N");
        (await Client.GetAsync("static.aspx?name=" + name)).EnsureSuccessStatusCode();
        // The request makes the page write its output to static.html, replacing earlier content.
        // The file must hold the markup with this name and a trailing newline.
        Assert.Equal("<html><body>Hello " + name + "</body></html>\n", File.ReadAllText(Path.Combine(Site.Folder, "static.html")));
    }
}
