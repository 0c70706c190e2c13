// Stand-in for Chilkat's ZipEntry (see Zip.cs): one entry of an open zip.
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Chilkat
{
    public class ZipEntry
    {
        private readonly ZipArchiveEntry entry;

        internal ZipEntry(ZipArchiveEntry zipArchiveEntry)
        {
            entry = zipArchiveEntry;
        }

        // lineEndingBehavior 0 leaves the line endings as they are
        public string UnzipToString(int lineEndingBehavior, string charset)
        {
            using (StreamReader reader = new StreamReader(entry.Open(), Encoding.GetEncoding(charset)))
            {
                return reader.ReadToEnd();
            }
        }

        // the entry is written into dirPath under its name
        public bool ExtractInto(string dirPath)
        {
            string target = Path.Combine(dirPath, entry.FullName);
            Directory.CreateDirectory(Path.GetDirectoryName(target));
            using (Stream input = entry.Open())
            using (FileStream output = File.Create(target))
            {
                input.CopyTo(output);
            }
            return true;
        }

        // the entry's uncompressed bytes
        public byte[] Copy()
        {
            using (MemoryStream output = new MemoryStream())
            using (Stream input = entry.Open())
            {
                input.CopyTo(output);
                return output.ToArray();
            }
        }
    }
}
