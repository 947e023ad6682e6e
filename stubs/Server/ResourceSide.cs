// Stand-in for the resource server: the data folder's files as they are, a folder asked for as
// <name>.unity3d zipped (an asset bundle; one of art alone, named in an update list but with no
// folder, is an empty zip: its art loads as blank placeholders), a one-line update list <name>.cfg for a bundle folder
// that has no list file, and a blank image for a missing .png or .jpg.
using System;
using System.IO;
using System.IO.Compression;

namespace Servers
{
    public class ResourceSide
    {
        static readonly byte[] BlankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg==");

        public readonly string Folder;

        public ResourceSide(string folder) { Folder = folder; }

        public Reply Answer(string path)
        {
            string file = Path.Combine(Folder, path);
            string extension = Path.GetExtension(file).ToLowerInvariant();
            string folder = file.Substring(0, file.Length - extension.Length);
            if (File.Exists(file))
                return Reply.Bytes(File.ReadAllBytes(file), extension == ".txt" || extension == ".cfg" ? "text/plain; charset=utf-8" : "application/octet-stream");
            if (extension == ".unity3d" && (Directory.Exists(folder) || Listed(file))) return Reply.Bytes(Zip(folder), "application/octet-stream");
            if (extension == ".cfg" && Directory.Exists(folder)) return Reply.Text(Path.GetFileName(folder) + ".unity3d\t1\n");
            if (extension == ".png" || extension == ".jpg") return Reply.Bytes(BlankPng, "image/png");
            return Reply.NotFound();
        }

        static bool Listed(string bundle)
        {
            string name = Path.GetFileName(bundle);
            foreach (string list in Directory.GetFiles(Path.GetDirectoryName(bundle), "*.cfg"))
                foreach (string line in File.ReadAllLines(list))
                    if (line.Split('\t', ' ')[0] == name) return true;
            return false;
        }

        static byte[] Zip(string folder)
        {
            MemoryStream zip = new MemoryStream();
            using (ZipArchive archive = new ZipArchive(zip, ZipArchiveMode.Create, true))
                if (Directory.Exists(folder))
                    foreach (string file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                    archive.CreateEntryFromFile(file, Path.GetRelativePath(folder, file).Replace('\\', '/'));
            return zip.ToArray();
        }
    }
}
