/*
 * Describes one file's change for the updater, forwarding path, URL and checksum from a wrapped
 * AppFileInfo and returning empty strings when none is wrapped, as after the parameterless
 * constructor.
 */
namespace Mitevo.Update.IO
{
    public class AppFileChangeInfo
    {
        AppFileInfo AppFileInfo { get; set; }
        public string RelativePath { get { return (AppFileInfo != null) ? AppFileInfo.RelativePath : string.Empty; } }
        public string CheckSum { get { return (AppFileInfo != null) ? AppFileInfo.CheckSum : string.Empty; } }
        public string Url { get { return (AppFileInfo != null) ? AppFileInfo.Url : string.Empty; } }
        public string FilePath { get { return (AppFileInfo != null) ? AppFileInfo.FilePath : string.Empty; } }

        public AppFileChangeType ChangeType { get; private set; }
        /// <summary>
        /// Only added and updated files need fetching; removals, directory changes and None do not.
        /// </summary>
        public bool NeedDownload { get { return ChangeType == AppFileChangeType.AddFile || ChangeType == AppFileChangeType.UpdateFile; } }

        public AppFileChangeInfo()
        {
            // Set explicitly because the enum's zero value is UpdateFile, which would otherwise
            // make NeedDownload true.
            this.ChangeType = AppFileChangeType.None;
        }
        public AppFileChangeInfo(AppFileInfo fileInfo, AppFileChangeType changeType)
        {
            this.AppFileInfo = fileInfo;
            this.ChangeType = changeType;
        }
    }
}
