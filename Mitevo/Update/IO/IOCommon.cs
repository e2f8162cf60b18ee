/*
 * Computes MD5 checksums of files or byte arrays as uppercase hex strings, and describes
 * application files by local path, relative path, URL and checksum. AppFileInfo calls Md5CheckSum
 * when built from a path alone, and its Compare methods match files from two sets by relative path
 * and checksum. AppFileChangeType lists the kinds of change recorded for each file.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace Mitevo.Update.IO
{
    public static class Md5CheckSum
    {
        public static string ComputeCheckSum(string fileName)
        {
            if (string.IsNullOrEmpty(fileName))
                throw new ArgumentException("ComputeCheckSum().fileName");
            // Opens the file read-only; a missing file makes FileStream throw.
            using (FileStream fs = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                return ComputeCheckSum(fs);
            }
        }
        public static string ComputeCheckSum(byte[] bytes)
        {
            // An empty array is rejected with the same exception as null.
            if (bytes == null || bytes.Length == 0)
                throw new ArgumentNullException("bytes");
            using (MemoryStream ms = new MemoryStream(bytes))
            {
                return ComputeCheckSum(ms);
            }
        }
        static string ComputeCheckSum(Stream stream)
        {
            // MD5 yields 16 bytes, giving 32 hex characters; "x2" pads each byte to two digits, so
            // 0x0A becomes "0a" and then "0A" after ToUpper.
            byte[] checkSum = new MD5CryptoServiceProvider().ComputeHash(stream);
            StringBuilder checkSumString = new StringBuilder();
            foreach (byte b in checkSum)
                checkSumString.Append(b.ToString("x2"));
            return checkSumString.ToString().ToUpper();
        }
        public static bool CompareFile(string fileName, string checkSum)
        {
            string currCheckSum = ComputeCheckSum(fileName);
            // Exact, case-sensitive comparison, so the expected checksum must be uppercase like
            // ComputeCheckSum's output, whereas AppFileInfo.Compare ignores case.
            return !string.IsNullOrEmpty(currCheckSum) && checkSum.Equals(currCheckSum);
        }
    }

    public class AppFileInfo
    {
        #region private
        public string FilePath { get; private set; }
        public string RelativePath { get; private set; }
        public string Url { get; private set; }
        public string CheckSum { get; set; }
        /// <summary>
        /// A path counts as a directory only by having no extension: "lib/a.dll" is a file,
        /// "lib/data" a directory.
        /// </summary>
        static bool IsDirectoryPath(string path)
        {
            return string.IsNullOrEmpty(Path.GetExtension(path));
        }
        #endregion
        public bool IsDirectory { get { return IsDirectoryPath(FilePath); } }

        AppFileInfo() { }
        /// <summary>
        /// Reads the file from disk during construction to fill CheckSum; directory paths get an
        /// empty checksum instead.
        /// </summary>
        public AppFileInfo(string file, string relativePath, string url)
            : this(file, relativePath, url, IsDirectoryPath(file) ? string.Empty : Md5CheckSum.ComputeCheckSum(file))
        {
        }
        public AppFileInfo(string file, string relativePath,string url, string checkSum) : this()
        {
            if (string.IsNullOrEmpty(file))
                throw new ArgumentException("ApplicationFileInfo().file");
            if (string.IsNullOrEmpty(relativePath))
                throw new ArgumentException("ApplicationFileInfo().relativePath");
            this.FilePath = file;
            this.RelativePath = relativePath;
            this.Url = url;
            this.CheckSum = checkSum;
        }
        public bool Compare(AppFileInfo fileInfo)
        {
            if (!this.RelativePath.Equals(fileInfo.RelativePath, StringComparison.OrdinalIgnoreCase))
                return false;
            // For directories a matching relative path is enough; files also need equal checksums,
            // compared without regard to case.
            if (IsDirectoryPath(this.FilePath))
                return true;
            return CheckSum.Equals(fileInfo.CheckSum, StringComparison.OrdinalIgnoreCase);
        }
        public bool ComparePath(AppFileInfo fileInfo)
        {
            return this.RelativePath.Equals(fileInfo.RelativePath, StringComparison.OrdinalIgnoreCase);
        }
    }

    public enum AppFileChangeType
    {
        UpdateFile,
        AddFile,
        AddDirectory,
        RemoveFile,
        RemoveDirectory,
        None
    }
}
