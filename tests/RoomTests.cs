/*
 * Drives the room list and room setting forms through Ui by typing the calls their page would make
 * into each form's WebView2. Each test then checks what the page received, which forms are still
 * open and which message box appeared. Every UI test runs inside Ui.Run, so all forms live on one
 * STA thread and are closed afterwards. Tests that need a session call Ui.SignIn first. The last
 * test checks that RequestHelper.HttpRequest turns request failures into a plain Exception
 * carrying the failure's message.
 */
using LanriZo.Live.Common;
using LanriZo.Live.Server;
using Newtonsoft.Json;
using System;
using System.Net;
using Xunit;

public class RoomTests
{
    [Fact]
    public void LoadDataPushesTheTeachersRooms()
    {
        Ui.Run(() =>
        {
            Ui.SignIn();
            // Only checks that pushItem receives a bracketed array, not what is in it.
            string page = Ui.Type(Ui.Open<RoomListForm>(), "winform.LoadData()").Text;
            Assert.Matches(@"pushItem\(\[.*\]\);", page);
        });
    }

    [Fact]
    public void LoadDataWithoutValidTokenGoesBackToSignIn()
    {
        // Covers both a missing token (null skips CreatePolicy) and a token that is not
        // recognised; each pass gets its own Ui.Run, so forms from the first pass are closed
        // before the second.
        foreach (string token in new[] { null, "unknown" })
            Ui.Run(() =>
            {
                // Clears any token left by an earlier sign-in so it cannot make LoadData succeed.
                MemoryCacheHelper.DelCacheItem("token");
                if (token != null) MemoryCacheHelper.CreatePolicy("token", token, TimeSpan.FromHours(1), null);
                Ui.Type(Ui.Show(new RoomListForm()), "winform.LoadData()");
                // LoginForm.loginForm is one shared instance, which Ui.Run hides rather than
                // closes.
                Assert.True(LoginForm.loginForm.Visible);
                Assert.Null(Ui.Open<RoomListForm>());
            });
    }

    [Fact]
    public void AddLiveOpensRoomSetting()
    {
        Ui.Run(() =>
        {
            Ui.Type(Ui.Show(new RoomListForm()), "winform.AddLive()");
            Assert.NotNull(Ui.Open<RoomSettingForm>());
            // Opening the settings form is expected to close the list.
            Assert.Null(Ui.Open<RoomListForm>());
        });
    }

    [Fact]
    public void LoadPushWithBadUserIdShowsErrorAndOpensNothing()
    {
        Ui.Run(() =>
        {
            RoomListForm list = Ui.Show(new RoomListForm());
            // "abc" as the user id is the bad argument; Ui.Message returns the text of the box
            // that pops up during the call.
            Assert.Equal("参数错误2001", Ui.Message(() => Ui.Type(list, "winform.LoadPush(\"1\",\"abc\",\"11\")")));
            Assert.Null(Ui.Open<PushForm>());
            Assert.NotNull(Ui.Open<RoomListForm>());
        });
    }

    [Fact]
    public void LoadCourseListSendsTodaysCoursesAsText()
    {
        Ui.Run(() =>
        {
            Ui.SignIn();
            string page = Ui.Type(Ui.Show(new RoomSettingForm()), "winform.LoadCourseList()").Text;
            // The course list arrives as a JSON string literal, so its inner quotes are
            // backslash-escaped.
            Assert.Contains("loadCourseList(\"[{\\\"id\\\":11,\\\"name\\\":\\\"语文\\\"},{\\\"id\\\":12,\\\"name\\\":\\\"数学\\\"}]\")", page);
        });
    }

    [Fact]
    public void ConfirmCreatesRoomAndOpensItsBroadcast()
    {
        // A fresh name each run lets the later Contains find this room and not one left by a
        // previous run.
        string name = "直播间" + Guid.NewGuid().ToString("N");
        Ui.Run(() =>
        {
            Ui.SignIn();
            // SerializeObject quotes and escapes the name so it is a valid string argument in the
            // typed call.
            Ui.Type(Ui.Show(new RoomSettingForm()), "winform.Confirm(" + JsonConvert.SerializeObject(name) + ",\"张老师\",12,\"08:00-09:00\")");
            Ui.Type(Ui.Open<PushForm>(), "winform.StartLive()");
            // The broadcast should put the remote canvas on the engine's own channel.
            Assert.Equal(Ui.Engine.Channel, Ui.Engine.RemoteCanvas.channelId);
            Assert.Null(Ui.Open<RoomSettingForm>());
            string page = Ui.Type(Ui.Show(new RoomListForm()), "winform.LoadData()").Text;
            // Reloading the list shows the room was saved with the given course id, teacher and
            // time period.
            Assert.Contains("\"courseId\":12,\"name\":\"" + name + "\",\"teacherName\":\"张老师\",\"timePeriod\":\"08:00-09:00\"", page);
        });
    }

    [Fact]
    public void ConfirmWithBlankNameShowsMessageAndStays()
    {
        Ui.Run(() =>
        {
            Ui.SignIn();
            RoomSettingForm setting = Ui.Show(new RoomSettingForm());
            // A name made only of a space counts as blank.
            Assert.Equal("直播间名称不能为空", Ui.Message(() => Ui.Type(setting, "winform.Confirm(\" \",\"张老师\",0,\"\")")));
            Assert.NotNull(Ui.Open<RoomSettingForm>());
            Assert.Null(Ui.Open<PushForm>());
        });
    }

    [Fact]
    public void BackListOpensRoomList()
    {
        Ui.Run(() =>
        {
            Ui.Type(Ui.Show(new RoomSettingForm()), "winform.BackList()");
            Assert.NotNull(Ui.Open<RoomListForm>());
            Assert.Null(Ui.Open<RoomSettingForm>());
        });
    }

    [Fact]
    public void RequestErrorsThrowWithTheirMessage()
    {
        // An empty address is rejected with its own message.
        Assert.Equal("请求地址无效", Assert.Throws<Exception>(() => RequestHelper.HttpRequest("")).Message);
        // Gets the framework's message for this failed connection, so the next line can require
        // HttpRequest to pass it on unchanged.
        string refused = Assert.Throws<WebException>(() => WebRequest.Create("http://127.0.0.1:9/").GetResponse()).Message;
        Assert.Equal(refused, Assert.Throws<Exception>(() => RequestHelper.HttpRequest("http://127.0.0.1:9/", "", "GET")).Message);
    }
}
