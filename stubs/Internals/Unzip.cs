// Stand-in for the vendored zip reader `Internals.Unzip` that OddExcel names: a small class over System.IO.Compression.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace Internals
{
    public class Unzip : IDisposable
    {
        private readonly ZipArchive archive;

        public Unzip(string path)
        {
            archive = ZipFile.OpenRead(path);
        }

        // Entry names in archive order.
        public IEnumerable<string> FileNames
        {
            get
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                    yield return entry.FullName;
            }
        }

        public void Extract(string fileName, Stream output)
        {
            using (Stream input = archive.GetEntry(fileName).Open())
                input.CopyTo(output);
        }

        public void Dispose()
        {
            archive.Dispose();
        }
    }
}
