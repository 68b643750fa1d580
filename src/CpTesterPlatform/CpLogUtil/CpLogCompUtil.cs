using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace CpTesterPlatform.CpLogUtil
{
    /// <summary> Zip archives of the measuring logs (.CpLog, .dat) and the files around them. </summary>
    public static class CpLogCompUtil
    {
        /// <summary> The entry as a stream at position 0, or null when the archive has no such entry. </summary>
        public static MemoryStream OpenCompressWithoutUnzip(Stream stmArchive, string strEntryName)
        {
            using (var archive = new ZipArchive(stmArchive, ZipArchiveMode.Read, true))
                return CopyEntry(archive, strEntryName);
        }

        public static MemoryStream OpenCompressWithoutUnzip(string strPath, string strEntryName)
        {
            using (var archive = ZipFile.OpenRead(strPath))
                return CopyEntry(archive, strEntryName);
        }

        private static MemoryStream CopyEntry(ZipArchive archive, string strEntryName)
        {
            ZipArchiveEntry entry = archive.GetEntry(strEntryName);
            if (entry == null) return null;

            var memStream = new MemoryStream();
            using (var entryStream = entry.Open())
                entryStream.CopyTo(memStream);
            memStream.Position = 0;
            return memStream;
        }

        /// <summary> Writes each named stream as one entry of a new archive. </summary>
        public static void CompressStream2CompFile(List<KeyValuePair<string, MemoryStream>> lstNamedStreams, string strPath)
        {
            using (var archive = new ZipArchive(File.Create(strPath), ZipArchiveMode.Create))
            {
                foreach (var namedStream in lstNamedStreams)
                {
                    using (var entryStream = archive.CreateEntry(namedStream.Key).Open())
                    {
                        namedStream.Value.Position = 0;
                        namedStream.Value.CopyTo(entryStream);
                    }
                }
            }
        }

        /// <summary> Writes each file as one entry, named by its file name, of a new archive. </summary>
        public static void AddFile2CompFile(List<string> lstFiles, string strPath)
        {
            using (var archive = new ZipArchive(File.Create(strPath), ZipArchiveMode.Create))
            {
                foreach (var strFile in lstFiles)
                    archive.CreateEntryFromFile(strFile, Path.GetFileName(strFile));
            }
        }

        public static void Compress(DirectoryInfo diSource, string strPath)
        {
            ZipFile.CreateFromDirectory(diSource.FullName, strPath);
        }

        public static void Decompress(string strPath, string strFolder)
        {
            ZipFile.ExtractToDirectory(strPath, strFolder);
        }

        /// <summary> Removes the folder with everything in it. </summary>
        public static void ClearDirectory(string strFolder)
        {
            if (Directory.Exists(strFolder))
                Directory.Delete(strFolder, true);
        }

        public static void MoveFile(string strSource, string strTarget)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(strTarget));
            File.Move(strSource, strTarget);
        }

        public static void ClearFile(string strPath)
        {
            if (File.Exists(strPath))
                File.Delete(strPath);
        }
    }
}
