/*
 * Wraps one Agora RTC engine for a live session and turns each SDK integer result into a bool,
 * where 0 means success. The constructor creates and initializes the engine. JoinChannel stores
 * the channel id and a uint user id, and VideoLiveStart and TakeSnapShot reuse those stored
 * values. Until JoinChannel runs, _channelId is null and _uid is 0. Video methods call EnableVideo
 * before their main SDK call.
 */
using agora.rtc;
using System;

namespace LanriZo.Live.Common
{
    public class AgoraHelper
    {
        /// <summary>
        /// Created in Init from the constructor; every other method uses it.
        /// </summary>
        private IAgoraRtcEngine agora;
        private string _channelId;
        private uint _uid;

        public AgoraHelper(string appId)
        {
            Init(appId);
        }

        private bool Init(string appId)
        {
            agora = AgoraRtcEngine.CreateAgoraRtcEngine();
            // The engine is initialized with the CN area code and no event handler.
            return agora.Initialize(new RtcEngineContext(appId, AREA_CODE.AREA_CODE_CN, null)) == 0 ? true : false;
        }

        public bool JoinChannel(string channelId, long uid)
        {
            _channelId = channelId;
            // The converted id is kept in _uid so that JoinChannel, SetupRemoteVideo and
            // TakeSnapshot all use the same value.
            _uid = GetUserId(uid);
            // The token is null and the extra info is an empty string.
            return agora.JoinChannel(null, _channelId, "", _uid) == 0 ? true : false;
        }

        /// <summary>
        /// Keeps the last 9 decimal digits, which always fit in a uint. For example, 1234567890123
        /// becomes 567890123. Values with fewer than 9 digits are kept whole.
        /// </summary>
        public uint GetUserId(long uid)
        {
            string uidStr = uid.ToString();
            return Convert.ToUInt32(uidStr.Length > 9 ? uidStr.Substring(uidStr.Length-9,9) : uidStr);
        }

        /// <summary>
        /// 设置角色
        /// </summary>
        /// <param name="role"></param>
        /// <returns></returns>
        public bool SetRole(uint role)
        {
            bool bFlag;
            // Only 0 maps to audience; any other value, such as 2, maps to broadcaster.
            if (role == 0)
            {
                //学生
                bFlag = agora.SetClientRole(CLIENT_ROLE_TYPE.CLIENT_ROLE_AUDIENCE) == 0;
            }
            else
            {
                //老师
                bFlag = agora.SetClientRole(CLIENT_ROLE_TYPE.CLIENT_ROLE_BROADCASTER) == 0;
            }
            return bFlag;
        }

        /// <summary>
        /// 屏幕共享
        /// </summary>
        /// <param name="displayId">屏幕ID</param>
        /// <param name="regionRect">共享区域</param>
        /// <param name="captureParams">屏幕捕获参数</param>
        /// <returns></returns>
        public bool ScreenShare(uint displayId, Rectangle regionRect, ScreenCaptureParameters captureParams)
        {
            // Returns false without starting capture if video cannot be enabled.
            if (agora.EnableVideo() != 0) return false;
            return agora.StartScreenCaptureByDisplayId(displayId, regionRect, captureParams) == 0 ? true : false;
        }

        /// <summary>
        /// 退出频道
        /// </summary>
        /// <returns></returns>
        public bool LeaveChannel()
        {
            return agora.LeaveChannel()==0?true:false;
        }

        /// <summary>
        /// 开启视频直播
        /// </summary>
        /// <returns></returns>
        public bool VideoLiveStart()
        {
            // Only the results of EnableVideo and SetupRemoteVideo decide the return value. The
            // results of EnableLocalVideo, SetVideoEncoderConfiguration and MuteLocalVideoStream
            // are ignored.
            bool bFlag = agora.EnableVideo() == 0 ? true : false;
            agora.EnableLocalVideo(true);
            // Encodes at 1920x1080 and 60 fps with a bitrate of 5730; Agora reads the bitrate in
            // Kbps.
            agora.SetVideoEncoderConfiguration(new VideoEncoderConfiguration()
            {
                dimensions = new VideoDimensions(1920, 1080),
                bitrate = 5730,
                frameRate = FRAME_RATE.FRAME_RATE_FPS_60
            });

            agora.MuteLocalVideoStream(false);

            if (bFlag)
            {
                // Uses view handle 0 with the channel and uid stored by JoinChannel.
                bFlag = agora.SetupRemoteVideo(new VideoCanvas(
                    0,
                    RENDER_MODE_TYPE.RENDER_MODE_FIT,
                    _channelId,
                    _uid,
                    VIDEO_MIRROR_MODE_TYPE.VIDEO_MIRROR_MODE_AUTO)) == 0 ? true : false;
            }
            return bFlag;
        }

        public void TakeSnapShot()
        {
            // The file name is fixed, so each snapshot writes cover.jpg on the desktop, replacing
            // any earlier one.
            string filePath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "cover.jpg");
            agora.TakeSnapshot(_channelId, _uid, filePath);
        }

        /// <summary>
        /// 停止视频直播
        /// </summary>
        /// <returns></returns>
        public bool VideoLiveStop()
        {
            // Stops sending by muting the local stream. It does not disable video or leave the
            // channel; stop() turns capture off instead.
            return agora.MuteLocalVideoStream(true) == 0;
        }

        /// <summary>
        /// 开启本地预览
        /// </summary>
        /// <param name="handle"></param>
        /// <returns></returns>
        public bool VideoLocalPreviewStart(IntPtr handle)
        {
            bool bFlag = agora.EnableVideo() == 0 ? true : false;
            if (bFlag)
            {
                // The window handle becomes the render view. The local canvas takes an empty
                // channel and uid 0.
                bFlag = agora.SetupLocalVideo(new VideoCanvas(
                    (ulong)handle.ToInt64(),
                    RENDER_MODE_TYPE.RENDER_MODE_FIT,
                    "",
                    0,
                    VIDEO_MIRROR_MODE_TYPE.VIDEO_MIRROR_MODE_DISABLED))==0?true:false;
                // Preview starts only if the local canvas was set up.
                if (bFlag)
                {
                   bFlag = agora.StartPreview()==0?true:false;
                }
            }
            return bFlag;
        }

        /// <summary>
        /// 关闭本地预览
        /// </summary>
        /// <returns></returns>
        public bool VideoLocalPreviewStop()
        {
            return agora.StopPreview() == 0?true:false;
        }

        /// <summary>
        /// 获取摄像头设备
        /// </summary>
        /// <returns></returns>
        public DeviceInfo[] GetVideoDevices()
        {
            // The result of EnableVideo is ignored, and devices are enumerated either way.
            agora.EnableVideo();
            return agora.GetAgoraRtcVideoDeviceManager().EnumerateVideoDevices();
        }

        public bool stop()
        {
            // Turns off local capture, unlike VideoLiveStop, which only mutes the stream.
            return agora.EnableLocalVideo(false) == 0;
        }
    }
}
