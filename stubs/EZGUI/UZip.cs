// Stand-in for the UZip library, written from the game's calls, not from the maker's source: an
// Archive over a zip's bytes hands its entries out in order (ReadLocal, null after the last) and
// extracts one into a stream. System.IO.Compression does the work.
using System.IO;
using System.IO.Compression;

namespace UZip
{
    public class Entry
    {
        public long Size;
        internal ZipArchiveEntry entry;
    }

    public class Archive
    {
        readonly ZipArchive _zip;
        int _next;

        public Archive(byte[] data)
        {
            _zip = new ZipArchive(new MemoryStream(data), ZipArchiveMode.Read);
        }

        public Entry ReadLocal()
        {
            if (_next >= _zip.Entries.Count) return null;
            ZipArchiveEntry e = _zip.Entries[_next++];
            return new Entry { Size = e.Length, entry = e };
        }

        public void ExtractLocal(Entry entry, Stream output)
        {
            using (Stream s = entry.entry.Open()) s.CopyTo(output);
        }
    }
}
