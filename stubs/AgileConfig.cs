// 替身：代替 AgileConfig.Client（包源上没有）。从构造时给的扁平 JSON 设置文件读配置。
using Newtonsoft.Json;
using System.Collections.Generic;
using System.IO;

namespace AgileConfig.Client
{
    public class ConfigClient
    {
        private readonly Dictionary<string, string> settings;

        public ConfigClient(string path)
        {
            settings = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path));
        }

        /// <summary>键的值；没有这个键时为 null</summary>
        public string this[string key]
        {
            get { return settings.TryGetValue(key, out string value) ? value : null; }
        }
    }
}
