/*
 * Checks FileUtility against real folders under the system temp path and against a missing file.
 * Each folder gets a fresh Guid name so runs cannot collide.
 */
using System;
using System.IO;
using System.Web;
using SYLELIX.Components;
using Xunit;

public class FileUtilityTests
{
    [Fact]
    public void DeleteFolderRemovesFilesAndSubfolders()
    {
        string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        Directory.CreateDirectory(Path.Combine(root, "sub", "deeper"));
        File.WriteAllText(Path.Combine(root, "a.txt"), "a");
        File.WriteAllText(Path.Combine(root, "sub", "deeper", "b.txt"), "b");

        Assert.True(FileUtility.DeleteFolder(root));
        Assert.False(Directory.Exists(root));
        // Deleting a folder that no longer exists returns false rather than throwing.
        Assert.False(FileUtility.DeleteFolder(root));
    }

    [Fact]
    public void CreateDirMakesNestedFolders()
    {
        string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        // One call with a trailing slash has to create both nested levels.
        Assert.True(FileUtility.CreateDir(root + "/one/two/"));
        Assert.True(Directory.Exists(Path.Combine(root, "one", "two")));
        FileUtility.DeleteFolder(root);
    }

    [Fact]
    public void ResponseFileReturnsFalseForMissingFile()
    {
        // The request and response are built directly with no web server, and the response is
        // backed by a StringWriter.
        var request = new HttpRequest("", "http://127.0.0.1/", "");
        var response = new HttpResponse(new StringWriter());
        Assert.False(FileUtility.ResponseFile(request, response, "none.txt", "/no/such/file.txt", 10240));
    }
}
