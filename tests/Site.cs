using System;
using System.IO;

// The example site that example/start serves on 127.0.0.1:8080.
static class Site
{
    public const string Url = "http://127.0.0.1:8080/";
    public static readonly string Folder = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../example/"));
}
