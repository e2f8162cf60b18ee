/*
 * Round-trips an update description through UpdateDataSerializer and checks that the MD5 checksum
 * stored for a file stops matching once its content changes.
 */
using System.IO;
using Mitevo.Update.IO;
using MiteVo.Update.Serialization;
using Xunit;

namespace DraroDor.Tests
{
    public class UpdateTests
    {
        [Fact]
        public void UpdateDescriptionReadsBackAndChecksumTellsChangedFile()
        {
            string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            string file = Path.Combine(dir, "a.dll");
            File.WriteAllText(file, "one");
            // info keeps the checksum of the content "one", which the later checks compare
            // against.
            var info = new AppFileInfo(file, "a.dll", "http://127.0.0.1/a.dll");
            string xml = Path.Combine(dir, "update.xml");
            UpdateDataSerializer.Serialize(xml, "1.2.3", new[] { new AppFileChangeInfo(info, AppFileChangeType.UpdateFile) });

            UpdateDataSerializer.Deserialize(xml, out string version, out AppFileChangeInfo[] changes);
            Assert.Equal("1.2.3", version);
            var change = Assert.Single(changes);
            Assert.Equal(AppFileChangeType.UpdateFile, change.ChangeType);
            // An UpdateFile change is read back as one to download.
            Assert.True(change.NeedDownload);
            Assert.Equal(info.CheckSum, change.CheckSum);
            Assert.Equal("a.dll", change.RelativePath);

            Assert.True(Md5CheckSum.CompareFile(file, info.CheckSum));
            File.WriteAllText(file, "two");
            // Rewriting the file makes the stored checksum differ.
            Assert.False(Md5CheckSum.CompareFile(file, info.CheckSum));
            // Comparing two infos for the same path also fails once their checksums differ.
            Assert.False(info.Compare(new AppFileInfo(file, "a.dll", "")));
        }
    }
}
