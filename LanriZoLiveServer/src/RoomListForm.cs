/*
 * Shows a borderless, maximized window that hosts a WebView2 page loaded from html\roomList.html
 * and gives that page's script a COM-visible bridge object named "winform". The page calls back
 * through the bridge to load the room list, to start creating a live room, or to open the push
 * window for a room. Loading the list reads a cached token, requests the rooms over HTTP and
 * passes the returned data to the page's pushItem function. A missing token or a 401 reply sends
 * the user back to the login window, and each navigation opens the next form and closes this one.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using LanriZo.Seewo.WinForm;
using LanriZo.Live.Common;
using Newtonsoft.Json;
using LanriZo.Live.Server.Dtos;

namespace LanriZo.Live.Server
{
    public class RoomListForm : Form
    {
        public RoomListForm()
        {
            InitializeComponent();
        }
        private Microsoft.Web.WebView2.WinForms.WebView2 webview;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Init runs from the Load handler, so the webview field stays null until the form has
        /// loaded; LoadData calls ExecuteScriptAsync on that field and depends on this order.
        /// </summary>
        private void Init()
        {
            webview = new Microsoft.Web.WebView2.WinForms.WebView2();
            // The path is resolved against the process's current directory, not the executable's
            // folder.
            string localPath = System.Environment.CurrentDirectory + "\\html\\roomList.html";
            // Setting Source starts CoreWebView2 initialization implicitly, and CoreWebView2 is
            // null until it completes, which is why the host object is registered in the
            // InitializationCompleted handler rather than here.
            webview.Source = new Uri(localPath);
            this.webview.Dock = System.Windows.Forms.DockStyle.Fill;
            //----------------------------webview2---------------------------
            webview.CoreWebView2InitializationCompleted += (sender, e) =>
            {
                //访问本地对象
                webview.CoreWebView2.AddHostObjectToScript("winform", new RoomListFormCmd(this));
            };
            this.Controls.Add(webview);
        }

        /// <summary>
        /// ComVisible lets WebView2 expose this object's public methods to page script; each method
        /// simply forwards to the form's private method of the same name.
        /// </summary>
        [ComVisible(true)]
        public class RoomListFormCmd : BaseCmd
        {
            RoomListForm _thisForm;
            public RoomListFormCmd(RoomListForm form) : base(form)
            {
                _thisForm = form;
            }

            public void LoadData()
            {
                _thisForm.LoadData();
            }
            public void AddLive()
            {
                _thisForm.AddLive();
            }
            public void LoadPush(string roomId, string userId,string courseId)
            {
                _thisForm.LoadPush(roomId, userId,courseId);
            }
        }

        private void RoomList_Load(object sender, EventArgs e)
        {
            this.Init();
        }

        /// <summary>
        /// Response codes are compared as strings: "401" returns to login, any other value that
        /// isn't "200" shows the server's message field, and only "200" reaches the page.
        /// </summary>
        private void LoadData()
        {
            try
            {
                //获取缓存里面的老师登录凭证
                var token = LanriZo.Live.Common.MemoryCacheHelper.GetCacheItem<string>("token");
                if (string.IsNullOrWhiteSpace(token))
                {
                    // Invoke runs the switch to the login window on the thread that owns this
                    // form.
                    this.Invoke(new Action(() =>
                    {
                        LoginForm.loginForm.Show();
                        this.Close();
                    }));
                    return;
                }
                // Sends a GET with an empty body to the SeewoUrl setting plus the list path,
                // passing the token as the last argument.
                var res = LanriZo.Live.Common.RequestHelper.HttpRequest(LanriZo.Live.Server.Dtos.AppSetting.webconfig["SeewoUrl"] + "/api/live-room/list", "", "GET", token);
                var resData = JsonConvert.DeserializeObject<dynamic>(res);
                //如果返回401，表示未授权，需要重新登录
                if (resData.code.ToString() == "401")
                {
                    this.Invoke(new Action(() =>
                    {
                        LoginForm.loginForm.Show();
                        this.Close();
                    }));
                    return;
                }
                if (resData.code.ToString() != "200")
                {
                    MessageBox.Show(resData.message.ToString());
                    return;
                }
                // Only the data member of the reply is re-serialized, so pushItem never sees code
                // or message.
                string data = JsonConvert.SerializeObject(resData.data);
                // The JSON is inserted as raw script text, so pushItem receives an object literal
                // rather than a quoted string.
                this.webview.ExecuteScriptAsync("pushItem(" + data + ");");
            }
            catch (Exception ex)
            {
                // A request or parse failure lands here; the list on the page is left unchanged.
                MessageBox.Show(ex.Message);
            }

        }
        /// <summary>
        /// Opens the room settings window and closes this list window inside one Invoke call.
        /// </summary>
        private void AddLive()
        {
            this.Invoke(new Action(() =>
            {
                RoomSettingForm roomSettingForm = new RoomSettingForm();
                roomSettingForm.Show();
                this.Close();
            }));
        }
        private void LoadPush(string roomId,string userId,string courseId)
        {
            long _userId = 0;
            // userId must parse as a long; "abc" or an empty value shows the error and opens no
            // push window.
            if(!long.TryParse(userId,out _userId))
            {
                MessageBox.Show("参数错误2001");
                return;
            }
            bool isMonitor = false;
            // A null, blank or "0" courseId leaves isMonitor false; any other value, such as "15",
            // sets it.
            if(!string.IsNullOrWhiteSpace(courseId)&&!courseId.Equals("0"))
            {
                isMonitor = true;
            }
            // PushForm receives roomId unchanged, the parsed numeric user id and the monitor flag
            // derived above.
            this.Invoke(new Action(() =>
            {
                PushForm pushForm = new PushForm(roomId,_userId, isMonitor);
                pushForm.Show();
                this.Close();
            }));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Wiring the Load event here is what eventually triggers Init and the WebView2 setup.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RoomListForm));
            this.SuspendLayout();
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "RoomListForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "RoomListForm";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.RoomList_Load);
            this.ResumeLayout(false);
        }
    }


}
