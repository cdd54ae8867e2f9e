/*
 * Runs MinIOHelper against the object store configured in appsettings.json and checks the results
 * by downloading objects over HTTPS from the address Url builds. The last test swaps
 * AppSetting.webconfig for a copy of the settings that names another bucket. It restores the
 * original in finally so later tests keep the real settings. The assembly-wide setting that turns
 * off parallel runs keeps this swap from reaching other tests.
 */
using AgileConfig.Client;
using LanriZo.Live.Common;
using LanriZo.Live.Server.Dtos;
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Xunit;

public class StorageTests
{
    /// <summary>
    /// Builds the address of an object in the live bucket, the bucket name the last test replaces.
    /// </summary>
    static string Url(string name) => "https://127.0.0.1:19000/live/" + name;

    [Fact]
    public async Task PutObjectStoresTheBytes()
    {
        byte[] bytes = Encoding.UTF8.GetBytes("封面 " + Guid.NewGuid());
        await MinIOHelper.PutObjectAsync("cover.txt", new MemoryStream(bytes));
        Assert.Equal(bytes, new WebClient().DownloadData(Url("cover.txt")));
    }

    [Fact]
    public async Task RemoveObjectsRemovesSeveralAtOnce()
    {
        foreach (string name in new[] { "a.txt", "b.txt" })
            await MinIOHelper.PutObjectAsync(name, new MemoryStream(new byte[] { 1 }));
        await MinIOHelper.RemoveObjectsAsync("a.txt", "b.txt");
        foreach (string name in new[] { "a.txt", "b.txt" })
            Assert.Throws<WebException>(() => new WebClient().DownloadData(Url(name)));
    }

    [Fact]
    public async Task MissingBucketIsReported()
    {
        ConfigClient config = AppSetting.webconfig;
        // Copies the settings with every quoted "live" replaced by "nobucket".
        File.WriteAllText("noBucket.json", File.ReadAllText("appsettings.json").Replace("\"live\"", "\"nobucket\""));
        AppSetting.webconfig = new ConfigClient("noBucket.json");
        try
        {
            Assert.False(await MinIOHelper.BucketExistsAsync());
            // Uploading into the missing bucket is expected to throw with this message instead of
            // writing anything.
            Exception ex = await Assert.ThrowsAsync<Exception>(() => MinIOHelper.PutObjectAsync("x.txt", new MemoryStream(new byte[] { 1 })));
            Assert.Equal("BucketName 不存在，请联系管理员！", ex.Message);
        }
        finally
        {
            AppSetting.webconfig = config;
        }
    }
}
