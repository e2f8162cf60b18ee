/*
 * Writes a list of file changes plus an application version to an XML update file, and reads such
 * a file back. Serialize builds a Changes root whose first child is Version, followed by one
 * ChangeInfo element per change holding FilePath, RelativePath, ChangeType, CheckSum and Url.
 * Deserialize walks the root's children by exact element name and rebuilds AppFileChangeInfo
 * objects through the four-argument AppFileInfo constructor, so checksums come from the file and
 * are never recomputed from disk.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.Xml.Linq;
using Mitevo.Update.IO;

namespace MiteVo.Update.Serialization
{
    public static class UpdateDataSerializer
    {
        public static void Serialize(string fileName, string appVersion, AppFileChangeInfo[] appChanges)
        {
            XDocument xDoc = new XDocument();
            XElement changesElement = new XElement("Changes", new XElement("Version", appVersion));
            // The ChangeType enum is written as its name, e.g. "AddFile", which the
            // case-insensitive Enum.Parse in Deserialize reads back.
            foreach (XElement element in appChanges.Select(appFileChangeInfo => 
                    new XElement("ChangeInfo",
                            new XElement("FilePath", appFileChangeInfo.FilePath),
                            new XElement("RelativePath", appFileChangeInfo.RelativePath),
                            new XElement("ChangeType", appFileChangeInfo.ChangeType),
                            new XElement("CheckSum", appFileChangeInfo.CheckSum),
                            new XElement("Url", appFileChangeInfo.Url)
                            )
                ))
            {
                changesElement.Add(element);
            }
            xDoc.Add(changesElement);
            xDoc.Save(fileName);
        }
        public static void Deserialize(string fileName, out string appVersion, out AppFileChangeInfo[] appChanges)
        {
            XDocument xDoc = XDocument.Load(fileName);
            if (xDoc.Root == null)
                throw new Exception("Wrong update file format.");
            // The root's own name is never checked; only its Version and ChangeInfo children are
            // used and any other children are ignored.
            var elements = xDoc.Root.Elements();
            appVersion = (from el in elements
                          where XNameEquals(el, "Version")
                          select el.Value).FirstOrDefault();
            // A missing or empty Version element rejects the whole file before any change is read.
            if(string.IsNullOrEmpty(appVersion))
                throw new Exception("Wrong update file format.");
            List<AppFileChangeInfo> changes = new List<AppFileChangeInfo>();
            foreach (XElement element in elements.Where(element=> XNameEquals(element, "ChangeInfo")))
            {
                // Children absent from a ChangeInfo stay empty; an empty FilePath or RelativePath
                // then makes the AppFileInfo constructor throw ArgumentException.
                string fileFullPath = "";
                string url =  "";
                string relativePath = "";
                string checkSum = "";
                foreach (XElement childElement in element.Elements())
                {
                    if (XNameEquals(childElement, "FilePath"))
                        fileFullPath = childElement.Value;
                    else if (XNameEquals(childElement, "RelativePath"))
                        relativePath = childElement.Value;
                    else if (XNameEquals(childElement, "Url"))
                        url = childElement.Value;
                    else if (XNameEquals(childElement, "CheckSum"))
                        checkSum = childElement.Value;
                }
                // A ChangeInfo with no ChangeType parses as "None"; a name that is not an enum
                // member makes Enum.Parse throw.
                string typeString = (from el in element.Elements()
                                    where XNameEquals(el, "ChangeType")
                                    select el.Value).FirstOrDefault();
                changes.Add(new AppFileChangeInfo(
                                        new AppFileInfo(fileFullPath , relativePath, url, checkSum), (AppFileChangeType)Enum.Parse(typeof(AppFileChangeType), typeString ?? "None", true)));
            }
            appChanges = changes.ToArray();
        }
        /// <summary>
        /// Compares the full XName text, which for a namespaced element includes the namespace in
        /// braces, so only elements without a namespace match, and matching is case-sensitive.
        /// </summary>
        private static bool XNameEquals(XElement el, string name)
        {
            return el.Name.ToString().Equals(name);
        }
    }
}
