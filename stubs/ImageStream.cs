// Replacement for the outside container reader `a.ImageStream` / `a.ImageSection` (not in the repository):
// a zip-style archive opened through System.IO.Compression.ZipArchive. Only the members DetectGeometry
// (App/Bytes/ByteSearch.VmdkZipFloppy.cs) and Saver use: the section count, the sections with their length and
// stream, and Close.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace a
{
    /// <summary>
    /// One stored file of the container. Folder entries are not sections.
    /// </summary>
    internal class ImageSection
    {
        private readonly ZipArchiveEntry entry;

        internal ImageSection(ZipArchiveEntry entry)
        {
            this.entry = entry;
        }

        /// <summary>Uncompressed size in bytes.</summary>
        public long Length
        {
            get { return this.entry.Length; }
        }

        /// <summary>A stream over the uncompressed bytes; the caller closes it.</summary>
        public Stream OpenStream()
        {
            return this.entry.Open();
        }
    }

    /// <summary>
    /// The container file. FileAccess.Read opens it read-only; any other access opens it for update.
    /// Constructing it on a file that is not a zip archive throws InvalidDataException.
    /// </summary>
    internal class ImageStream
    {
        private FileStream file;
        private ZipArchive archive;
        private readonly List<ImageSection> sections = new List<ImageSection>();

        public ImageStream(string path, FileAccess access)
        {
            bool readOnly = access == FileAccess.Read;
            this.file = new FileStream(path, FileMode.Open, readOnly ? FileAccess.Read : FileAccess.ReadWrite, readOnly ? FileShare.Read : FileShare.None);
            try
            {
                this.archive = new ZipArchive(this.file, readOnly ? ZipArchiveMode.Read : ZipArchiveMode.Update, false);
                foreach (ZipArchiveEntry entry in this.archive.Entries)
                {
                    // Folder entries have an empty name and carry no data.
                    if (entry.Name.Length != 0)
                    {
                        this.sections.Add(new ImageSection(entry));
                    }
                }
            }
            catch
            {
                this.Close();
                throw;
            }
        }

        public int SectionCount
        {
            get { return this.sections.Count; }
        }

        public IEnumerable<ImageSection> Sections
        {
            get { return this.sections; }
        }

        /// <summary>Closes the archive and its file; a second call does nothing.</summary>
        public void Close()
        {
            if (this.archive != null)
            {
                this.archive.Dispose();
                this.archive = null;
            }
            if (this.file != null)
            {
                this.file.Dispose();
                this.file = null;
            }
            this.sections.Clear();
        }
    }
}
