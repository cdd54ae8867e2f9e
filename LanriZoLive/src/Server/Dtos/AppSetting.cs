/*
 * Static holder for the AgileConfig client that MinIOHelper reads, plus login form fields.
 */
using AgileConfig.Client;

namespace LanriZo.Live.Server.Dtos
{
    public class AppSetting
    {
        public static ConfigClient webconfig { get; set; }
    }

    public class LoginInfo
    {
        public string Uid { get; set; }
        public string Pwd { get; set; }
        public bool IsRemember { get; set; }
    }
}
