/*
 * Shows a full-window WebView2 page for setting up a live room and links its script to server
 * calls. On Load, Init points a WebView2 control at a local html page; once the core is ready, it
 * exposes a RoomSettingFormCmd object to script as "winform". Script uses that object to load
 * today's courses, create a room or go back. Both server calls read the cached "token" and call
 * the configured SeewoUrl service; a blank token or a 401 code reopens the login form and closes
 * this one. A created room opens PushForm, and going back opens RoomListForm.
 */
using LanriZo.Live.Common;
using LanriZo.Live.Server.Dtos;
using Microsoft.Web.WebView2.Core;
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using LanriZo.Seewo.WinForm;
using Newtonsoft.Json;

namespace LanriZo.Live.Server
{
    public partial class RoomSettingForm : Form
    {
        /// <summary> 
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Built in Init during Load rather than by the designer, so it is null until the form has
        /// loaded.
        /// </summary>
        private Microsoft.Web.WebView2.WinForms.WebView2 webview;

        public RoomSettingForm()
        {
            InitializeComponent();
        }

        private void Init()
        {
            webview = new Microsoft.Web.WebView2.WinForms.WebView2();
            // The page path is built from the process's current working directory, so the html
            // folder must sit under that directory.
            string url = System.Environment.CurrentDirectory + "\\html\\roomSetting.html";
            webview.Source = new Uri(url);
            webview.Dock = DockStyle.Fill;
            // The host object can only be added once CoreWebView2 exists, which is after
            // initialization completes; script that calls winform earlier finds nothing.
            webview.CoreWebView2InitializationCompleted += (sender, e) =>
            {
                webview.CoreWebView2.AddHostObjectToScript("winform", new RoomSettingFormCmd(this));
            };
            this.Controls.Add(webview);
        }

        private void RoomSettingForm_Load(object sender, EventArgs e)
        {
            Init();
        }

        /// <summary>
        /// 加载专用课程列表
        /// </summary>
        public void LoadCourseList()
        {
            try
            {
                // A blank or whitespace token is treated as logged out.
                string accessToken = MemoryCacheHelper.GetCacheItem<string>("token");
                if (string.IsNullOrWhiteSpace(accessToken))
                {
                    this.Invoke(new Action(() =>
                    {
                        LoginForm.loginForm.Show();
                        Close();
                    }));
                    return;
                }

                // The reply is read as dynamic and its code compared as text, so a numeric 200 and
                // a string "200" both match.
                dynamic result =JsonConvert.DeserializeObject<dynamic>(RequestHelper.HttpRequest(AppSetting.webconfig["SeewoUrl"] + "/api/live-room/GetTeacherTodayCourses", "", "GET", accessToken));
                if(result.code.ToString() == "401")
                {
                    this.Invoke(new Action(() =>
                    {
                        LoginForm.loginForm.Show();
                        Close();
                    }));
                    return;
                }
                if (result.code.ToString() == "200")
                {
                    // data is serialized twice: for example [{"id":1}] becomes the text
                    // [{"id":1}], then the quoted literal "[{\"id\":1}]". loadCourseList therefore
                    // receives a string, not an array.
                    string courseList = JsonConvert.SerializeObject(result.data);
                    webview.CoreWebView2.ExecuteScriptAsync(string.Format("loadCourseList({0})", JsonConvert.SerializeObject(courseList)));
                }
                else
                {
                    // Any code other than 401 or 200 shows the server's message field.
                    MessageBox.Show(result.message.ToString());
                }
            }
            catch (Exception ex)
            {
                // Also catches a reply that lacks code, data or message, since dynamic access
                // throws at run time.
                MessageBox.Show(ex.Message);
            }
        }

        #region JS调用的交互接口

        /// <summary>
        /// WebView2 host objects must be COM-visible, so script can call these public methods.
        /// </summary>
        [ComVisible(true)]
        public class RoomSettingFormCmd : BaseCmd
        {
            /// <summary>
            /// Holds the form so each script call runs on the form's own methods.
            /// </summary>
            RoomSettingForm _thisForm = null;
            public RoomSettingFormCmd(RoomSettingForm form) : base(form)
            {
                _thisForm = form;
            }

            public void LoadCourseList()
            {
                _thisForm.LoadCourseList();
            }

            public void Confirm(string roomName, string teacherName, long courseId, string timePeriod)
            {
                _thisForm.AddLiveRoom(roomName, teacherName, courseId, timePeriod);
            }

            public void BackList()
            {
                _thisForm.BackList();
            }
        }

        #endregion

        /// <summary>
        /// 新建课堂
        /// </summary>
        private void AddLiveRoom(string roomName, string teacherName,
                                 long courseId, string timePeriod)
        {
            try
            {
                // Only the room name is renamed, to "name"; the other fields keep their parameter
                // names.
                string body = JsonConvert.SerializeObject(new
                {
                    name = roomName,
                    teacherName,
                    courseId,
                    timePeriod
                });

                string accessToken = MemoryCacheHelper.GetCacheItem<string>("token");
                if (string.IsNullOrWhiteSpace(accessToken))
                {
                    this.Invoke(new Action(() =>
                    {
                        LoginForm.loginForm.Show();
                        Close();
                    }));
                    return;
                }

                dynamic result = JsonConvert.DeserializeObject<dynamic>(RequestHelper.HttpRequest(AppSetting.webconfig["SeewoUrl"] + "/api/live-room/add", body, "POST", accessToken));
                if (result.code.ToString() == "401")
                {
                    this.Invoke(new Action(() =>
                    {
                        LoginForm.loginForm.Show();
                        Close();
                    }));
                    return;
                }
                if (result.code.ToString() == "200")
                {
                    string roomId = result.data.roomId.ToString();
                    long userId = 0;
                    // A userId that does not parse as a long stops here with an error, and no
                    // PushForm opens.
                    if (!long.TryParse(result.data.userId.ToString(), out userId))
                    {
                        MessageBox.Show("创建失败，参数异常");
                        return;
                    }
                    bool isMonitor = false;
                    // Only a positive courseId sets monitor mode; 0 or a negative id leaves it
                    // false.
                    if (courseId > 0)
                    {
                        isMonitor = true;
                    }
                    // The PushForm is shown before this form closes, so the next window is already
                    // open when this one goes.
                    this.Invoke(new Action(() =>
                    {
                        PushForm _push = new PushForm(roomId, userId, isMonitor);
                        _push.Show();
                        Close();
                    }));
                }
                else
                {
                    MessageBox.Show(result.message.ToString());
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// 返回列表页
        /// </summary>
        private void BackList()
        {
            // Opens a fresh RoomListForm on the UI thread, then closes this form.
            this.Invoke(new Action(() =>
            {
                RoomListForm _roomListForm = new RoomListForm();
                _roomListForm.Show();
                Close();
            }));
        }

        protected override void Dispose(bool disposing)
        {
            // Only designer components are disposed here; the webview is a child control and goes
            // with the Controls collection.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RoomSettingForm));
            this.SuspendLayout();
            // 
            // RoomSettingForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "RoomSettingForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "RoomSettingForm";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.RoomSettingForm_Load);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
