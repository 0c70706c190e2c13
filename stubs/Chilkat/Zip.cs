// Stand-in for the commercial Chilkat Zip component, which no registry serves: only the members that
// dfPackageClient calls, doing the zip work with System.IO.Compression. Its licence check answers as an
// unlicensed copy: UnlockComponent is false unless a test's own call has set Zip.Unlocked.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;

namespace Chilkat
{
    public class Zip
    {
        public static bool Unlocked;

        private ZipArchive archive;

        public string LastErrorText { get; private set; } = string.Empty;

        public bool UnlockComponent(string unlockCode)
        {
            return Unlocked;
        }

        public bool OpenZip(string zipPath)
        {
            try
            {
                return OpenFromByteData(File.ReadAllBytes(zipPath));
            }
            catch (Exception ex)
            {
                LastErrorText = ex.Message;
                return false;
            }
        }

        public bool OpenFromByteData(byte[] byteData)
        {
            CloseZip();
            try
            {
                archive = new ZipArchive(new MemoryStream(byteData), ZipArchiveMode.Read);
                return true;
            }
            catch (Exception ex)
            {
                LastErrorText = ex.Message;
                return false;
            }
        }

        public void CloseZip()
        {
            if (archive != null)
            {
                archive.Dispose();
                archive = null;
            }
        }

        // null when no entry matches
        public ZipEntry FirstMatchingEntry(string pattern)
        {
            ZipArchiveEntry entry = Matching(pattern).FirstOrDefault();
            return entry == null ? null : new ZipEntry(entry);
        }

        // entries keep their path below dirPath
        public bool ExtractMatching(string dirPath, string pattern)
        {
            foreach (ZipArchiveEntry entry in Matching(pattern))
            {
                new ZipEntry(entry).ExtractInto(dirPath);
            }
            return true;
        }

        public bool Extract(string dirPath)
        {
            return ExtractMatching(dirPath, "*");
        }

        // '*' is a wildcard; a name without one matches that entry
        private ZipArchiveEntry[] Matching(string pattern)
        {
            Regex match = new Regex("^" + Regex.Escape(pattern.Replace('\\', '/')).Replace("\\*", ".*") + "$", RegexOptions.IgnoreCase);
            return archive == null ? new ZipArchiveEntry[0]
                : archive.Entries.Where(e => e.Name.Length > 0 && match.IsMatch(e.FullName)).ToArray();
        }
    }
}
