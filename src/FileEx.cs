/*
 * Thin wrappers over System.IO for text and byte files. The write methods first create any missing
 * parent directories.
 */
using UnityEngine;
using System.IO;

    public static class FileEx
    {

        public static void Write(string path, string content)
        {
            string dir = Path.GetDirectoryName(path);


        // GetDirectoryName yields an empty string for a bare file name, so nothing is created and
        // the file goes to the working directory.
        if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
            {
            Directory.CreateDirectory(dir);
            }

        File.WriteAllText(path, content);
        }

        public static void WriteBytes(string path, byte[] bytes)
        {

            string dir = Path.GetDirectoryName(path);
            if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
            {

                Directory.CreateDirectory(dir);
            }
        
            File.WriteAllBytes(path, bytes);
        }

        public static string Read(string path)
        {
            return File.ReadAllText(path);
        }

        public static byte[] ReadBytes(string path)
        {

            return File.ReadAllBytes(path);

        }
        /// <summary>
        /// For a missing file the current local time is returned, so callers comparing timestamps
        /// see it as the newest.
        /// </summary>
        public static System.DateTime GetLastWriteTime(string path)
        {
            if (!File.Exists(path))
                return System.DateTime.Now;
            var lastTime = new FileInfo(path).LastWriteTime;
            return lastTime;
        }
    }
