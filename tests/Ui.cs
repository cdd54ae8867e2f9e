// 测试助手：窗体都在同一个界面线程上创建和调用；在 WebView2 替身里输入页面会做的调用。
using AgileConfig.Client;
using agora.rtc;
using LanriZo.Live.Server;
using LanriZo.Live.Server.Dtos;
using Microsoft.Web.WebView2.WinForms;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;

[assembly: Xunit.v3.Parallelization(Mode = Xunit.Sdk.ParallelMode.None)]
[assembly: Xunit.AssemblyFixture(typeof(Settings))]

/// <summary>所有测试之前：像程序从输出目录启动那样，从那里读设置</summary>
public class Settings
{
    public Settings()
    {
        Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
        AppSetting.webconfig = new ConfigClient("appsettings.json");
    }
}

static class Ui
{
    /// <summary>
    /// Work queue for the single UI thread; GetConsumingEnumerable blocks until an item is added,
    /// so the thread waits for work for the whole run.
    /// </summary>
    static readonly BlockingCollection<Action> work = new BlockingCollection<Action>();

    /// <summary>声网替身的共享引擎，从它读出窗体做了什么</summary>
    public static RtcEngine Engine => (RtcEngine)AgoraRtcEngine.CreateAgoraRtcEngine();

    /// <summary>
    /// Starts the thread once, when Ui is first used; WinForms and WebView2 controls need STA, and
    /// IsBackground lets the process exit although the loop never ends.
    /// </summary>
    static Ui()
    {
        Thread thread = new Thread(() => { foreach (Action action in work.GetConsumingEnumerable()) action(); }) { IsBackground = true };
        thread.SetApartmentState(ApartmentState.STA);
        thread.Start();
    }

    /// <summary>在界面线程上运行测试，之后关掉它打开的窗口</summary>
    public static void Run(Action test)
    {
        // Caught on the UI thread and rethrown on the caller's thread.
        Exception error = null;
        ManualResetEventSlim done = new ManualResetEventSlim();
        work.Add(() =>
        {
            try { test(); }
            catch (Exception ex) { error = ex; }
            // ToList copies the list because closing forms changes OpenForms; the shared login
            // form is only hidden, since closing would dispose it and later tests reuse it.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                if (form == LoginForm.loginForm) form.Hide(); else form.Close();
            done.Set();
        });
        done.Wait();
        // Capture keeps the original stack trace, so a failed assertion is reported where it
        // happened.
        if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
    }

    public static T Show<T>(T form) where T : Form
    {
        form.Show();
        // DoEvents lets the form finish showing before a call is typed into it.
        Application.DoEvents();
        return form;
    }

    public static T Open<T>() where T : Form
    {
        // Returns the newest open form of the type, or null when none is open.
        return Application.OpenForms.OfType<T>().LastOrDefault();
    }

    /// <summary>在窗体的页面里输入一行调用并回车，返回页面</summary>
    public static WebView2 Type(Form form, string call)
    {
        // Single throws if the form has no WebView2 or more than one.
        WebView2 page = form.Controls.OfType<WebView2>().Single();
        page.AppendText(call);
        // OnKeyDown is protected, so reflection is used to press Enter, which runs the typed call.
        typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, new object[] { new KeyEventArgs(Keys.Enter) });
        return page;
    }

    /// <summary>运行 action，关掉它弹出的消息框，返回消息框的文字（没有弹出时为 null）</summary>
    public static string Message(Action action)
    {
        string text = null;
        // A Forms timer ticks on this same thread, so it only fires while action is pumping
        // messages, such as inside a modal box's loop.
        System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
        timer.Tick += (s, e) =>
        {
            Form box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
            if (box == null) return;
            timer.Stop();
            // The text is read from the box's private field.
            text = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
            box.Close();
        };
        timer.Start();
        action();
        // If no box appeared, text is still null here.
        timer.Dispose();
        return text;
    }

    /// <summary>用种子老师从登录窗口登录</summary>
    public static void SignIn(bool isRemember = false)
    {
        // isRemember becomes a script true or false in the typed call.
        Type(Show(LoginForm.loginForm), "winform.Login(\"teacher\",\"123456\"," + (isRemember ? "true" : "false") + ")");
    }
}
