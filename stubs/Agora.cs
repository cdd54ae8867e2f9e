// 替身：代替声网 Agora RTC 的 C# SDK（agora.rtc），它不在任何包源上。
// 只有 AgoraHelper 调用的类型和成员。引擎只记下状态，不采集、不发送任何视频；
// 每次调用连同结果打印到标准输出。成功返回 0，做不到时返回负数。
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace agora.rtc
{
    public enum AREA_CODE { AREA_CODE_CN }
    public enum CLIENT_ROLE_TYPE { CLIENT_ROLE_BROADCASTER, CLIENT_ROLE_AUDIENCE }
    public enum FRAME_RATE { FRAME_RATE_FPS_60 }
    public enum RENDER_MODE_TYPE { RENDER_MODE_FIT }
    public enum VIDEO_MIRROR_MODE_TYPE { VIDEO_MIRROR_MODE_AUTO, VIDEO_MIRROR_MODE_DISABLED }

    public class RtcEngineContext
    {
        public string appId;
        public AREA_CODE areaCode;
        public RtcEngineContext(string appId, AREA_CODE areaCode, string logPath)
        {
            this.appId = appId;
            this.areaCode = areaCode;
        }
    }

    /// <summary>共享区域；空的表示整个屏幕</summary>
    public class Rectangle { }

    public class ScreenCaptureParameters { }

    public class VideoDimensions
    {
        public int width, height;
        public VideoDimensions(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class VideoEncoderConfiguration
    {
        public VideoDimensions dimensions;
        public int bitrate;
        public FRAME_RATE frameRate;
    }

    public class VideoCanvas
    {
        public ulong view;
        public string channelId;
        public uint uid;
        public VideoCanvas(ulong view, RENDER_MODE_TYPE renderMode, string channelId, uint uid, VIDEO_MIRROR_MODE_TYPE mirrorMode)
        {
            this.view = view;
            this.channelId = channelId;
            this.uid = uid;
        }
    }

    public class DeviceInfo
    {
        public string deviceName;
    }

    public interface IAgoraRtcVideoDeviceManager
    {
        DeviceInfo[] EnumerateVideoDevices();
    }

    public interface IAgoraRtcEngine
    {
        int Initialize(RtcEngineContext context);
        int JoinChannel(string token, string channelId, string info, uint uid);
        int LeaveChannel();
        int SetClientRole(CLIENT_ROLE_TYPE role);
        int EnableVideo();
        int EnableLocalVideo(bool enabled);
        int SetVideoEncoderConfiguration(VideoEncoderConfiguration config);
        int MuteLocalVideoStream(bool mute);
        int SetupLocalVideo(VideoCanvas canvas);
        int SetupRemoteVideo(VideoCanvas canvas);
        int StartPreview();
        int StopPreview();
        int StartScreenCaptureByDisplayId(uint displayId, Rectangle regionRect, ScreenCaptureParameters captureParams);
        int TakeSnapshot(string channel, uint uid, string filePath);
        IAgoraRtcVideoDeviceManager GetAgoraRtcVideoDeviceManager();
    }

    public static class AgoraRtcEngine
    {
        private static readonly RtcEngine engine = new RtcEngine();

        /// <summary>全程序共用一个引擎</summary>
        public static IAgoraRtcEngine CreateAgoraRtcEngine()
        {
            return engine;
        }
    }

    /// <summary>引擎的状态都是公开的，测试从这里读出窗体做了什么</summary>
    public class RtcEngine : IAgoraRtcEngine, IAgoraRtcVideoDeviceManager
    {
        private const int ERR_INVALID_ARGUMENT = -2, ERR_NOT_READY = -3, ERR_NOT_INITIALIZED = -7;

        public bool Initialized, VideoEnabled, LocalVideoEnabled, Previewing, Muted, ScreenCapturing;
        public string Channel;
        public uint Uid;
        public CLIENT_ROLE_TYPE Role = CLIENT_ROLE_TYPE.CLIENT_ROLE_AUDIENCE;
        public VideoEncoderConfiguration Encoder;
        public VideoCanvas LocalCanvas, RemoteCanvas;

        private int Log(string call, int result)
        {
            Console.WriteLine("agora: " + call + " = " + result);
            return result;
        }

        private int Do(string call, Action action)
        {
            if (!Initialized) return Log(call, ERR_NOT_INITIALIZED);
            action();
            return Log(call, 0);
        }

        public int Initialize(RtcEngineContext context)
        {
            Initialized = !string.IsNullOrEmpty(context.appId);
            return Log("Initialize(" + context.appId + ")", Initialized ? 0 : ERR_INVALID_ARGUMENT);
        }

        public int JoinChannel(string token, string channelId, string info, uint uid)
        {
            string call = "JoinChannel(" + channelId + ", " + uid + ")";
            if (Initialized && string.IsNullOrEmpty(channelId)) return Log(call, ERR_INVALID_ARGUMENT);
            return Do(call, () => { Channel = channelId; Uid = uid; });
        }

        public int LeaveChannel()
        {
            return Do("LeaveChannel()", () => { Channel = null; Uid = 0; ScreenCapturing = false; });
        }

        public int SetClientRole(CLIENT_ROLE_TYPE role)
        {
            return Do("SetClientRole(" + role + ")", () => Role = role);
        }

        public int EnableVideo()
        {
            return Do("EnableVideo()", () => VideoEnabled = true);
        }

        public int EnableLocalVideo(bool enabled)
        {
            return Do("EnableLocalVideo(" + enabled + ")", () => LocalVideoEnabled = enabled);
        }

        public int SetVideoEncoderConfiguration(VideoEncoderConfiguration config)
        {
            return Do("SetVideoEncoderConfiguration(" + config.dimensions.width + "x" + config.dimensions.height + ", " + config.bitrate + ", " + config.frameRate + ")", () => Encoder = config);
        }

        public int MuteLocalVideoStream(bool mute)
        {
            return Do("MuteLocalVideoStream(" + mute + ")", () => Muted = mute);
        }

        public int SetupLocalVideo(VideoCanvas canvas)
        {
            return Do("SetupLocalVideo(" + canvas.view + ")", () => LocalCanvas = canvas);
        }

        public int SetupRemoteVideo(VideoCanvas canvas)
        {
            return Do("SetupRemoteVideo(" + canvas.channelId + ", " + canvas.uid + ")", () => RemoteCanvas = canvas);
        }

        public int StartPreview()
        {
            if (Initialized && !VideoEnabled) return Log("StartPreview()", ERR_NOT_READY);
            return Do("StartPreview()", () => Previewing = true);
        }

        public int StopPreview()
        {
            return Do("StopPreview()", () => Previewing = false);
        }

        public int StartScreenCaptureByDisplayId(uint displayId, Rectangle regionRect, ScreenCaptureParameters captureParams)
        {
            return Do("StartScreenCaptureByDisplayId(" + displayId + ")", () => ScreenCapturing = true);
        }

        public int TakeSnapshot(string channel, uint uid, string filePath)
        {
            return Do("TakeSnapshot(" + channel + ", " + uid + ", " + filePath + ")", () =>
            {
                using (Bitmap blank = new Bitmap(16, 16)) blank.Save(filePath, ImageFormat.Jpeg);
            });
        }

        public IAgoraRtcVideoDeviceManager GetAgoraRtcVideoDeviceManager()
        {
            return this;
        }

        public DeviceInfo[] EnumerateVideoDevices()
        {
            Log("EnumerateVideoDevices()", 1);
            return new[] { new DeviceInfo { deviceName = "替身摄像头" } };
        }
    }
}
