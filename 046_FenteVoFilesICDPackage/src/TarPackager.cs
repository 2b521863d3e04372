using System.Collections.Generic;
using System.IO;
using System.Text;
using ICSharpCode.SharpZipLib.Tar;

namespace FenteVo.Files.ICDPackage
{
    /// <summary>
    /// Packs files, each given by its path and content, into a tar archive.
    /// </summary>
    public class TarPackager
    {
        /// <summary>
        /// Writes the files into <paramref name="archive"/> in the given order; the stream stays open.
        /// </summary>
        public void Pack(Stream archive, IEnumerable<(string path, byte[] data)> files)
        {
            using (var tar = new TarOutputStream(archive, Encoding.ASCII) { IsStreamOwner = false })
            {
                foreach (var (path, data) in files)
                {
                    var entry = TarEntry.CreateTarEntry(path.TrimStart('/'));
                    entry.Size = data.Length;
                    tar.PutNextEntry(entry);
                    tar.Write(data, 0, data.Length);
                    tar.CloseEntry();
                }
            }
        }
    }
}
