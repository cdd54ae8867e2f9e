/*
 * Writes a string to a file and reads a file back as JSON of a given type, both with
 * Encoding.Default.
 */
using Newtonsoft.Json;
using System;
using System.IO;
using System.Text;

namespace LanriZo.Live.Common
{
    public static class FileHelper
    {
        public static bool SaveConfig(string info, string path)
        {
            try
            {
                // FileMode.Create overwrites an existing file. Any exception gives false.
                FileStream fs = new FileStream(path, FileMode.Create);
                StreamWriter sw = new StreamWriter(fs, Encoding.Default);
                sw.WriteLine(info);
                sw.Close();
                fs.Close();
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public static object GetConfigInfo<T>(string filename)
        {
            // Unlike SaveConfig, errors from opening or reading the file reach the caller.
            FileStream fs = new FileStream(filename, FileMode.Open);
            StreamReader sr = new StreamReader(fs, Encoding.Default);
            String info = sr.ReadToEnd();
            sr.Close();
            fs.Close();
            // An empty or whitespace-only file gives null. The result is typed object, so callers
            // must cast it.
            if (!string.IsNullOrWhiteSpace(info))
            {
                return JsonConvert.DeserializeObject<T>(info);
            }
            return null;
        }
    }
}
