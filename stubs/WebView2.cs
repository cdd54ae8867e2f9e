// 替身：只在非 Windows 上编译，代替 Microsoft.Web.WebView2（它需要 Edge WebView2 运行时，Mono 下不能运行）。
// 一个多行文本框，不加载页面。页面要执行的脚本一行一行写进文本框和标准输出；
// 在最后一行输入 winform.方法(参数, …)（参数为 JSON）再按回车，就像页面脚本那样调用宿主对象的方法。
using Microsoft.Web.WebView2.Core;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Microsoft.Web.WebView2.Core
{
    public class CoreWebView2InitializationCompletedEventArgs : EventArgs { }

    public class CoreWebView2
    {
        internal readonly Dictionary<string, object> hostObjects = new Dictionary<string, object>();
        private readonly TextBox view;

        internal CoreWebView2(TextBox view)
        {
            this.view = view;
        }

        public void AddHostObjectToScript(string name, object rawObject)
        {
            hostObjects[name] = rawObject;
        }

        public Task<string> ExecuteScriptAsync(string javaScript)
        {
            Console.WriteLine(javaScript);
            view.AppendText(javaScript + Environment.NewLine);
            return Task.FromResult("null");
        }
    }
}

namespace Microsoft.Web.WebView2.WinForms
{
    public class WebView2 : TextBox
    {
        public WebView2()
        {
            Multiline = true;
            ScrollBars = ScrollBars.Vertical;
        }

        public Uri Source { get; set; }

        public CoreWebView2 CoreWebView2 { get; private set; }

        public event EventHandler<CoreWebView2InitializationCompletedEventArgs> CoreWebView2InitializationCompleted;

        public Task<string> ExecuteScriptAsync(string script)
        {
            return CoreWebView2.ExecuteScriptAsync(script);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            CoreWebView2 = new CoreWebView2(this);
            CoreWebView2InitializationCompleted?.Invoke(this, new CoreWebView2InitializationCompletedEventArgs());
        }

        /// <summary>回车：把最后一行当作页面脚本对宿主对象的调用</summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode != Keys.Enter || Lines.Length == 0) return;
            Match call = Regex.Match(Lines[Lines.Length - 1], @"^\s*(\w+)\.(\w+)\((.*)\)\s*;?\s*$");
            AppendText(Environment.NewLine);
            e.SuppressKeyPress = true;
            if (!call.Success || !CoreWebView2.hostObjects.TryGetValue(call.Groups[1].Value, out object host)) return;
            try
            {
                JArray args = JArray.Parse("[" + call.Groups[3].Value + "]");
                MethodInfo method = host.GetType().GetMethods().First(m => m.Name == call.Groups[2].Value && m.GetParameters().Length == args.Count);
                method.Invoke(host, method.GetParameters().Select((p, i) => args[i].ToObject(p.ParameterType)).ToArray());
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.GetBaseException().Message);
            }
        }
    }
}
