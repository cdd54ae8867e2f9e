using AgileConfig.Client;
using LanriZo.Live.Server.Dtos;
using System;
using System.Windows.Forms;

namespace LanriZo.Live.Server
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            AppSetting.webconfig = new ConfigClient("appsettings.json");
            Application.Run(LoginForm.loginForm);
        }
    }
}
