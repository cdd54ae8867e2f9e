using agora.rtc;
using LanriZo.Live.Common;
using LanriZo.Live.Server;
using LanriZo.Live.Server.Dtos;
using AgileConfig.Client;
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

public class PushTests
{
    [Fact]
    public void OpeningJoinsTheRoomAsBroadcasterAndPreviews()
    {
        Ui.Run(() =>
        {
            PushForm push = Ui.Show(new PushForm("room-7", 1000123456789, false));
            Assert.Equal("room-7", Ui.Engine.Channel);
            Assert.Equal(123456789u, Ui.Engine.Uid);
            Assert.Equal(CLIENT_ROLE_TYPE.CLIENT_ROLE_BROADCASTER, Ui.Engine.Role);
            Assert.True(Ui.Engine.Previewing);
            Assert.Equal((ulong)push.Controls.OfType<Panel>().Single().Handle.ToInt64(), Ui.Engine.LocalCanvas.view);
        });
    }

    [Fact]
    public void StartLiveUsesCameraForCourseRoomsAndScreenOtherwise()
    {
        Ui.Run(() =>
        {
            Ui.Type(Ui.Show(new RoomListForm()), "winform.LoadPush(\"8\",\"1000123456789\",\"11\")");
            Ui.Engine.MuteLocalVideoStream(true);
            Ui.Type(Ui.Open<PushForm>(), "winform.StartLive()");
            Assert.True(Ui.Engine.LocalVideoEnabled && !Ui.Engine.Muted && !Ui.Engine.ScreenCapturing);
            Assert.Equal(1920, Ui.Engine.Encoder.dimensions.width);
            Assert.Equal(5730, Ui.Engine.Encoder.bitrate);
            Assert.Equal("8", Ui.Engine.RemoteCanvas.channelId);
        });
        foreach (string courseId in new[] { "0", "" })
            Ui.Run(() =>
            {
                Ui.Type(Ui.Show(new RoomListForm()), "winform.LoadPush(\"9\",\"1000123456789\",\"" + courseId + "\")");
                Ui.Type(Ui.Open<PushForm>(), "winform.StartLive()");
                Assert.True(Ui.Engine.ScreenCapturing);
                Ui.Engine.LeaveChannel();
            });
    }

    [Fact]
    public void StopLiveMutesAndLeaveReturnsToTheList()
    {
        Ui.Run(() =>
        {
            PushForm push = Ui.Show(new PushForm("room-9", 1000123456789, true));
            Ui.Type(push, "winform.StartLive()");
            Ui.Type(push, "winform.StopLive()");
            Assert.True(Ui.Engine.Muted);
            Assert.Equal("room-9", Ui.Engine.Channel);
            Ui.Type(push, "winform.Leave()");
            Assert.Null(Ui.Engine.Channel);
            Assert.False(Ui.Engine.Previewing || Ui.Engine.LocalVideoEnabled);
            Assert.NotNull(Ui.Open<RoomListForm>());
            Assert.Null(Ui.Open<PushForm>());
        });
    }

    [Fact]
    public void EmptyAppIdFailsToJoin()
    {
        ConfigClient config = AppSetting.webconfig;
        File.WriteAllText("noAppId.json", "{\"Agora:AppId\": \"\"}");
        AppSetting.webconfig = new ConfigClient("noAppId.json");
        try
        {
            Ui.Run(() => Assert.Equal("加入直播间失败", Ui.Message(() => Ui.Show(new PushForm("room-10", 1000123456789, false)))));
        }
        finally
        {
            AppSetting.webconfig = config;
        }
    }

    [Fact]
    public void GetUserIdKeepsTheLastNineDigits()
    {
        AgoraHelper agora = new AgoraHelper("test");
        Assert.Equal(567890123u, agora.GetUserId(1234567890123));
        Assert.Equal(12345678u, agora.GetUserId(12345678));
    }

    [Fact]
    public void TakeSnapShotSavesTheCoverOnTheDesktop()
    {
        string desktop = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
        Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", desktop);
        try
        {
            AgoraHelper agora = new AgoraHelper("test");
            agora.JoinChannel("room-11", 1000123456789);
            agora.TakeSnapShot();
            Assert.True(File.Exists(Path.Combine(desktop, "cover.jpg")));
        }
        finally
        {
            Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", null);
            Directory.Delete(desktop, true);
        }
    }
}
