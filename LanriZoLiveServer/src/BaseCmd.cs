using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace LanriZo.Seewo.WinForm
{
    /// <summary>
    /// 页面宿主对象（winform）的基类
    /// </summary>
    [ComVisible(true)]
    public class BaseCmd
    {
        protected Form _form;

        public BaseCmd(Form form)
        {
            _form = form;
        }

        /// <summary>
        /// 退出程序（窗口无边框，页面的退出按钮调用）
        /// </summary>
        public void Exit()
        {
            _form.Invoke(new Action(Application.Exit));
        }
    }
}
