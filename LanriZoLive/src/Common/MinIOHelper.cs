/*
 * Uploads and deletes objects in one MinIO bucket through a static client. The client is built
 * once from AppSetting.webconfig, joining host and port with a colon, with SSL on. The bucket name
 * is read from the same config on every call. Uploads first check that the bucket exists and throw
 * if it does not.
 */
using LanriZo.Live.Server.Dtos;
using Minio;
using Minio.DataModel;
using Minio.DataModel.Args;
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace LanriZo.Live.Common
{
    public class MinIOHelper
    {
        /// <summary>
        /// The static initializer runs on first use of the class, so AppSetting.webconfig must be
        /// assigned before then.
        /// </summary>
        private static IMinioClient minio = new MinioClient().WithEndpoint(AppSetting.webconfig["Minio:MonioIp"]+":"+AppSetting.webconfig["Minio:EndPoint"])
                          .WithCredentials(AppSetting.webconfig["Minio:AccessKey"], AppSetting.webconfig["Minio:SecretKey"])
                          .WithSSL(true)
                          .Build();

        public static async Task PutObjectAsync(string objectName,Stream stream)
        {
            bool bFlag = await MinIOHelper.BucketExistsAsync();
            if (!bFlag)
            {
                throw new Exception("BucketName 不存在，请联系管理员！");
            }
            PutObjectArgs args = new PutObjectArgs()
            .WithBucket(AppSetting.webconfig["Minio:BukectName"])
            .WithObject(objectName)
            .WithStreamData(stream)
            .WithObjectSize(stream.Length)
            .WithContentType("application/octet-stream");
            await minio.PutObjectAsync(args);
        }

        public static async Task<bool> BucketExistsAsync()
        {
            var args = new BucketExistsArgs()
            .WithBucket(AppSetting.webconfig["Minio:BukectName"]);
            return await minio.BucketExistsAsync(args);
        }

        public static async Task RemoveObjectsAsync(params string[] objectsList)
        {
            // Deletes the given names in one batch request.
            RemoveObjectsArgs args = new RemoveObjectsArgs().WithBucket(AppSetting.webconfig["Minio:BukectName"])
                .WithObjects(objectsList.ToList());
            await minio.RemoveObjectsAsync(args);
        }
    }
}
