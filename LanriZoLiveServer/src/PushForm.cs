using agora.rtc;
using LanriZo.Live.Common;
using LanriZo.Live.Server.Dtos;
using LanriZo.Seewo.WinForm;
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace LanriZo.Live.Server
{
    /// <summary>
    /// 直播窗口：本地预览铺满窗口，底部是开始、停止、退出直播的页面
    /// </summary>
    public class PushForm : Form
    {
        private System.ComponentModel.IContainer components = null;

        private Microsoft.Web.WebView2.WinForms.WebView2 webview;

        private Panel previewPanel;

        private AgoraHelper agoraHelper;

        private string _roomId;

        private long _userId;

        /// <summary>
        /// 关联了课程：直播摄像头；否则共享整个屏幕
        /// </summary>
        private bool _isMonitor;

        public PushForm(string roomId, long userId, bool isMonitor)
        {
            _roomId = roomId;
            _userId = userId;
            _isMonitor = isMonitor;
            InitializeComponent();
        }

        private void Init()
        {
            webview = new Microsoft.Web.WebView2.WinForms.WebView2();
            string url = System.Environment.CurrentDirectory + "\\html\\push.html";
            webview.Source = new Uri(url);
            webview.Dock = DockStyle.Bottom;
            webview.Height = 80;
            webview.CoreWebView2InitializationCompleted += (sender, e) =>
            {
                webview.CoreWebView2.AddHostObjectToScript("winform", new PushFormCmd(this));
            };
            this.Controls.Add(webview);
        }

        private void PushForm_Load(object sender, EventArgs e)
        {
            Init();
            try
            {
                agoraHelper = new AgoraHelper(AppSetting.webconfig["Agora:AppId"]);
                //老师
                agoraHelper.SetRole(1);
                if (!agoraHelper.JoinChannel(_roomId, _userId))
                {
                    MessageBox.Show("加入直播间失败");
                    return;
                }
                agoraHelper.VideoLocalPreviewStart(previewPanel.Handle);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        #region JS调用的交互接口

        [ComVisible(true)]
        public class PushFormCmd : BaseCmd
        {
            PushForm _thisForm;
            public PushFormCmd(PushForm form) : base(form)
            {
                _thisForm = form;
            }

            public void StartLive()
            {
                _thisForm.StartLive();
            }

            public void StopLive()
            {
                _thisForm.StopLive();
            }

            public void Leave()
            {
                _thisForm.LeaveLive();
            }
        }

        #endregion

        /// <summary>
        /// 开始直播
        /// </summary>
        private void StartLive()
        {
            bool bFlag = _isMonitor
                ? agoraHelper.VideoLiveStart()
                : agoraHelper.ScreenShare(0, new Rectangle(), new ScreenCaptureParameters());
            if (!bFlag)
            {
                MessageBox.Show("开启直播失败");
            }
        }

        /// <summary>
        /// 停止直播：只是不再推流，仍在直播间里
        /// </summary>
        private void StopLive()
        {
            agoraHelper.VideoLiveStop();
        }

        /// <summary>
        /// 退出直播，回到直播间列表
        /// </summary>
        private void LeaveLive()
        {
            agoraHelper.VideoLocalPreviewStop();
            agoraHelper.stop();
            agoraHelper.LeaveChannel();
            this.Invoke(new Action(() =>
            {
                RoomListForm roomListForm = new RoomListForm();
                roomListForm.Show();
                Close();
            }));
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        private void InitializeComponent()
        {
            this.previewPanel = new System.Windows.Forms.Panel();
            this.SuspendLayout();
            // 
            // previewPanel
            // 
            this.previewPanel.BackColor = System.Drawing.Color.Black;
            this.previewPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.previewPanel.Name = "previewPanel";
            // 
            // PushForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 450);
            this.Controls.Add(this.previewPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "PushForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "PushForm";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.PushForm_Load);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
