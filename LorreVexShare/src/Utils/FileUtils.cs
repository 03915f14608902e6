using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace LorreVex.Share.Utils
{
    public static class FileUtils
    {
        /// <summary>
        /// Opens a file for reading even while another process holds it open for writing.
        /// </summary>
        public static FileStream OpenReadSharedMode(string path)
        {
            return new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        }

        /// <summary>
        /// A zip with one root entry per name and content.
        /// </summary>
        public static byte[] WriteToZip(IEnumerable<(string name, byte[] content)> files)
        {
            using var memory = new MemoryStream();
            using (var archive = new ZipArchive(memory, ZipArchiveMode.Create, true))
            {
                foreach (var (name, content) in files)
                {
                    using var entry = archive.CreateEntry(name).Open();
                    entry.Write(content, 0, content.Length);
                }
            }
            return memory.ToArray();
        }

        /// <summary>
        /// A zip with one root entry per file, named as the file.
        /// </summary>
        public static byte[] WriteFilesToZip(IEnumerable<string> filePaths)
        {
            var files = new List<(string name, byte[] content)>();
            foreach (var path in filePaths)
            {
                files.Add((Path.GetFileName(path), File.ReadAllBytes(path)));
            }
            return WriteToZip(files);
        }
    }
}
