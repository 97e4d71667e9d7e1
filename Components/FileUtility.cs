/*
 * Helpers for file handling in a web application: building directory trees through a native call,
 * deleting folders recursively, writing a rendered page to a static file, checking and saving
 * uploaded request files under time-stamped names, and streaming a file to the client with resume
 * and throttling. UpFile calls CreateDir before it saves anything. UpFile and transHtml read from
 * the current HTTP context, and ResponseFile works on the request and response it is given. No
 * state is shared between the methods.
 */
using System;
using System.Text;
using System.Web;
using System.Data;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.IO;
using System.Threading;
using System.Runtime.InteropServices;

namespace SYLELIX.Components
{
    public class FileUtility
    {
        /// <summary>
        /// 功能：创建(调用API创建，创建的文件夹可指定读写权限)
        /// </summary>
        /// <param name="name">文件夹名</param>
        [DllImport("dbgHelp", SetLastError = true)]
        private static extern bool MakeSureDirectoryPathExists(string name);
        /// <summary>
        /// The native MakeSureDirectoryPathExists creates every missing directory along the path,
        /// but it treats the last component as a directory only when the path ends with a
        /// separator.
        /// </summary>
        public static bool CreateDir(string name)
        {
            return MakeSureDirectoryPathExists(name);
        }
        /// <summary>
        /// 功能：删除文件夹
        /// </summary>
        /// <param name="name">文件夹名</param>
        public static bool DeleteFolder(string name)
        {
            // A missing folder returns false and nothing is deleted.
            if (Directory.Exists(name))
            {
                // Entries include both files and subfolders. Files are deleted directly and
                // anything else is recursed into, so the non-recursive Directory.Delete below runs
                // on an emptied folder.
                string[] f = Directory.GetFileSystemEntries(name);
                string s;
                for (int i = 0; i < f.Length; i++)
                {
                    s = f[i];
                    if (File.Exists(s))
                        File.Delete(s);
                    else
                        DeleteFolder(s);
                }
                Directory.Delete(name);
                return true;
            }
            else
                return false;
        }


        /// <summary>
        /// 将静态HTML转换成动态
        /// </summary>
        /// <param name="path">静态HTML路径</param>
        /// <param name="outpath">转换成动态后的文件名称</param>
        public void transHtml(string path, string outpath)
        {
            // The new Page only gives access to Server.Execute. That call runs the page at path
            // within the current request and captures its output in sw, so it needs a live
            // HttpContext. A failure here throws before outpath is touched.
            Page p = new Page();
            StringWriter sw = new StringWriter();
            p.Server.Execute(path, sw);
            FileStream fs = null;
            try
            {
                if (File.Exists(outpath))
                {
                    File.Delete(outpath);
                    fs = File.Create(outpath);
                }
                else
                {
                    fs = File.Create(outpath);
                }
                // Encoding.Default writes the text in the system's ANSI code page.
                byte[] _byte = Encoding.Default.GetBytes(sw.ToString());
                fs.Write(_byte, 0, _byte.Length);
                fs.Close();
            }
            catch
            {
                // The stream is closed before the exception is rethrown to the caller.
                if (fs != null)
                    fs.Close();
                throw;
            }
        }

        /// <summary>
        /// 功能：上传文件
        /// </summary>
        /// <param name="savePath">落地物理路径</param>
        /// <param name="UpFileNum">上传文件个数</param>
        /// <param name="UpFileSize">上传文件最大值(k)</param>
        /// <param name="Extension">扩展名(.jpg|.gif|.doc|.ppt|.xls)</param> 
        /// <returns>相关信息</returns>
        ///  <remarks>
        /// 效验是否合法文件
        /// </remarks>
        public static DataTable UpFile(string savePath, int UpFileNum, int UpFileSize, string Extension)
        {
            // The method works in two passes. The first validates the first UpFileNum files, and
            // the second saves them only if validation left isFileOk true.
            bool isFileOk = false;
            string newFileName;
            DataTable dt = new DataTable();
            DataRow dr;
            HttpFileCollection files = HttpContext.Current.Request.Files;
            for (int i = 0; i < files.Count; i++)
            {

                if (i < UpFileNum)
                {

                    // Slots with an empty name are skipped without changing isFileOk.
                    if (files[i].FileName.Length > 0)
                    {
                        //效验文件尺寸
                        if (files[i].ContentLength > UpFileSize * 1024)
                        {
                            isFileOk = false;
                            break;
                        }

                        //相关系列函数，得到要效验的相关信息
                        string fileExtension = Path.GetExtension(files[i].FileName);
                        //下面条件不成立表示上传的文件无扩展名
                        if (fileExtension.Trim() == string.Empty) { isFileOk = false; break; }

                        // Extension is inserted into the pattern as an alternation, so ".jpg|.gif"
                        // becomes "(?:.jpg|.gif)$", matched without regard to case. In this
                        // pattern each dot matches any character.
                        if (!Regex.IsMatch(fileExtension, "(?:" + Extension + ")$", RegexOptions.Compiled | RegexOptions.IgnoreCase))
                        {
                            isFileOk = false;
                            break;
                        }
                        // A name containing ".aspx" or ".asp" anywhere is rejected. Any failed
                        // check breaks out with isFileOk false, so the method returns an empty
                        // DataTable with no columns.
                        if (files[i].FileName.ToLower().IndexOf(".aspx") != -1 || files[i].FileName.ToLower().IndexOf(".asp") != -1)
                        {
                            isFileOk = false;
                            break;
                        }
                        isFileOk = true;
                    }
                }

            }

            //检测通过，上传
            if (isFileOk)
            {
                if (FileUtility.CreateDir(savePath))
                {
                    // Each saved file adds one row: realPath holds the physical path written, and
                    // fileName holds the display name.
                    dt.Columns.Add("realPath", System.Type.GetType("System.String"));
                    dt.Columns.Add("fileName", System.Type.GetType("System.String"));
                    for (int i = 0; i < files.Count && i < UpFileNum; i++)
                    {
                        if (files[i].FileName.Length > 0)
                        {

                            //相关系列函数，得到要效验的相关信息
                            string aFileExtension = Path.GetExtension(files[i].FileName);
                            string aFileName = Path.GetFileName(files[i].FileName);
                            // Utils.SubString is called with start 0 and the index of the last
                            // '.'.
                            aFileName = Utils.SubString(aFileName, 0, aFileName.LastIndexOf('.'));
                            // Each single quote is doubled in the display name.
                            aFileName = aFileName.Replace("'", "''").Trim();
                            DateTime nowTime = DateTime.Now;

                            // The date and time parts are joined without padding, so month 3
                            // contributes "3" rather than "03" and the token length varies.
                            string fileToken = nowTime.Year.ToString() + nowTime.Month.ToString() + nowTime.Day.ToString() + nowTime.Hour.ToString() + nowTime.Minute.ToString() + nowTime.Second.ToString() + nowTime.Millisecond.ToString();
                            // A name like ".jpg" leaves an empty base. The display name then
                            // becomes the current millisecond plus the extension, and the file is
                            // saved as "(token).jpg".
                            if (aFileName == string.Empty)
                            {
                                aFileName = DateTime.Now.Millisecond.ToString() + aFileExtension;
                                newFileName = "(" + fileToken + ")" + aFileExtension;
                            }
                            else
                            {
                                // For example, "report.doc" is saved as "report(token).doc" and
                                // listed as "report.doc".
                                newFileName = aFileName + "(" + fileToken + ")" + aFileExtension;
                                aFileName = aFileName + aFileExtension;
                            }

                            if (aFileName.Length != 0)
                            {
                                // savePath is concatenated directly with the file name, so it must
                                // end with a separator.
                                files[i].SaveAs(savePath + newFileName);
                                dr = dt.NewRow();
                                dr[0] = savePath + newFileName;
                                dr[1] = aFileName;
                                dt.Rows.Add(dr);
                            }

                        }

                    }
                }
            }
            return dt;
        }

        /// <summary>
        /// 功能：文件下载
        /// </summary>
        /// <param name="_Request"></param>
        /// <param name="_Response"></param>
        /// <param name="_fileName">文件名</param>
        /// <param name="_fullPath">文件路径</param>
        /// <param name="_speed">当前速度控制（bytes/s）</param>
        /// <returns></returns>
        public static bool ResponseFile(HttpRequest _Request, HttpResponse _Response, string _fileName, string _fullPath, long _speed)
        {
            try
            {
                // FileShare.ReadWrite lets other processes keep the file open for writing while it
                // is being sent.
                FileStream _stream = new FileStream(_fullPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                BinaryReader _br = new BinaryReader(_stream);//设置速度用
                try
                {

                    _Response.AddHeader("Accept-Ranges", "bytes");
                    // With buffering off, each chunk goes to the client as soon as it is written.
                    _Response.Buffer = false;
                    long fileLength = _stream.Length;
                    long startBytes = 0;
                    double pack = 10240;//10K bytes
                    // Sleep is the time per 10240-byte chunk. For example, _speed 102400 gives
                    // floor(100)+1 = 101 ms per chunk, which is roughly 100 KB/s.
                    int sleep = (int)System.Math.Floor(1000 * pack / _speed) + 1;
                    if (_Request.Headers["Range"] != null)
                    {
                        _Response.StatusCode = 206;
                        // A header "bytes=500-" splits on '=' and '-' into ["bytes","500",""],
                        // which gives startBytes 500 and a Content-Range of "bytes
                        // 500-(length-1)/length".
                        string[] range = _Request.Headers["Range"].Split(new char[] { '=', '-' });
                        startBytes = Convert.ToInt64(range[1]);
                        _Response.AddHeader("Content-Range", "bytes " + startBytes + "-" + (fileLength - 1) + "/" + fileLength);
                    }
                    _Response.AddHeader("Content-Length", (fileLength - startBytes).ToString());
                    _Response.AddHeader("Connection", "Keep-Alive");
                    _Response.ContentType = "application/octet-stream";
                    // The file name is URL-encoded as UTF-8, and each "+" is turned into %20 so
                    // that spaces survive.
                    _Response.AddHeader("Content-Disposition", "attachment;filename=" + HttpUtility.UrlEncode(_fileName, System.Text.Encoding.UTF8).Replace("+", "%20"));

                    _br.BaseStream.Seek(startBytes, SeekOrigin.Begin);
                    // For a 25000-byte file read from 0, this gives floor(2.44)+1 = 3 chunks, and
                    // the last ReadBytes returns only the remaining bytes.
                    int maxCount = (int)System.Math.Floor((fileLength - startBytes) / pack) + 1;
                    for (int i = 0; i < maxCount; i++)
                    {
                        if (_Response.IsClientConnected)
                        {
                            _Response.BinaryWrite(_br.ReadBytes((int)pack));
                            Thread.Sleep(sleep);
                        }
                        else
                        {
                            // Setting i to maxCount ends the loop once the client has
                            // disconnected.
                            i = maxCount;
                        }
                    }
                }
                catch
                {
                    // Failures while sending return false, and the finally block still closes the
                    // reader and the stream.
                    return false;
                }
                finally
                {
                    _br.Close();
                    _stream.Close();
                }
            }
            catch
            {
                // This catch covers failures to open the file, such as a missing path.
                return false;
            }
            return true;
        }

    }
}
