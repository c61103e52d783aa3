using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace VALLEVEX.IO
{
    /// <summary>
    /// A zip file opened for reading: the names of its entries and a stream for each entry.
    /// </summary>
    internal class ZipArchive : IDisposable
    {
        private readonly System.IO.Compression.ZipArchive archive;

        private ZipArchive(System.IO.Compression.ZipArchive archive)
        {
            this.archive = archive;
        }

        internal static ZipArchive OpenOnFile(string path, FileMode mode, FileAccess access, FileShare share, bool leaveOpen)
        {
            return new ZipArchive(new System.IO.Compression.ZipArchive(new FileStream(path, mode, access, share), System.IO.Compression.ZipArchiveMode.Read, leaveOpen));
        }

        internal IEnumerable<string> FileNames
        {
            get { return archive.Entries.Select(e => e.FullName).ToList(); }
        }

        internal ZipFileInfo GetFile(string name)
        {
            return new ZipFileInfo(archive.GetEntry(name));
        }

        public void Dispose()
        {
            archive.Dispose();
        }

        internal class ZipFileInfo
        {
            private readonly System.IO.Compression.ZipArchiveEntry entry;

            internal ZipFileInfo(System.IO.Compression.ZipArchiveEntry entry)
            {
                this.entry = entry;
            }

            internal Stream GetStream(FileMode mode, FileAccess access)
            {
                return entry.Open();
            }
        }
    }
}
