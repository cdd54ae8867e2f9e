using LanriZo.Live.Common;
using LanriZo.Live.Server;
using System;
using Xunit;

public class LoginTests
{
    [Fact]
    public void RightPasswordCachesTokenAndOpensRoomList()
    {
        Ui.Run(() =>
        {
            MemoryCacheHelper.DelCacheItem("token");
            MemoryCacheHelper.CreatePolicy("token", "stale", TimeSpan.FromHours(1), null);
            Ui.SignIn();
            string token = MemoryCacheHelper.GetCacheItem<string>("token");
            Assert.NotNull(token);
            Assert.NotEqual("stale", token);
            Assert.False(LoginForm.loginForm.Visible);
            Assert.NotNull(Ui.Open<RoomListForm>());
        });
    }

    [Fact]
    public void WrongPasswordShowsMessageAndCachesNothing()
    {
        Ui.Run(() =>
        {
            MemoryCacheHelper.DelCacheItem("token");
            string message = Ui.Message(() => Ui.Type(Ui.Show(LoginForm.loginForm), "winform.Login(\"teacher\",\"654321\",false)"));
            Assert.Equal("账号或密码错误", message);
            Assert.Null(MemoryCacheHelper.GetCacheItem<string>("token"));
            Assert.Null(Ui.Open<RoomListForm>());
        });
    }

    [Fact]
    public void RememberedSignInFillsThePage()
    {
        Ui.Run(() =>
        {
            Ui.SignIn(true);
            string page = Ui.Type(Ui.Show(LoginForm.loginForm), "winform.LoadLoginInfo()").Text;
            Assert.Contains("loadLoginInfo({\"Uid\":\"teacher\",\"Pwd\":\"123456\",\"IsRemember\":true});", page);
        });
    }

    [Fact]
    public void CacheRulesTheSignInRestsOn()
    {
        TimeSpan? hour = TimeSpan.FromHours(1);
        Assert.Throws<ArgumentException>(() => MemoryCacheHelper.CreatePolicy(" ", "a", hour, null));
        Assert.Throws<ArgumentNullException>(() => MemoryCacheHelper.CreatePolicy("rule", "", hour, null));
        Assert.Throws<ArgumentException>(() => MemoryCacheHelper.CreatePolicy("rule", "a", null, null));
        Assert.True(MemoryCacheHelper.CreatePolicy("rule", "first", hour, null));
        Assert.False(MemoryCacheHelper.CreatePolicy("rule", "second", null, DateTime.Now.AddHours(1)));
        Assert.Equal("first", MemoryCacheHelper.DelCacheItem("rule"));
        Assert.Null(MemoryCacheHelper.DelCacheItem("rule"));
    }
}
