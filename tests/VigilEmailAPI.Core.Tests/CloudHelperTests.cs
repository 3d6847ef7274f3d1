using System;
using Microsoft.WindowsAzure.Storage;
using VigilEmailAPI.Core.Utils;
using Xunit;

namespace VigilEmailAPI.Core.Tests
{
    public class CloudHelperTests
    {
        private static readonly string ConnectionString = Environment.GetEnvironmentVariable("EMAIL_STORAGE_CONNECTION_STRING");

        [Fact]
        public void LookUpsCreateTheirResource()
        {
            var name = "helper" + Guid.NewGuid().ToString("N");
            var account = CloudStorageAccount.Parse(ConnectionString);

            CloudHelper.GetTableReference(name, ConnectionString);
            CloudHelper.GetQueueReference(name, ConnectionString);
            CloudHelper.GetContainerReference(name, ConnectionString);

            Assert.True(account.CreateCloudTableClient().GetTableReference(name).Exists());
            Assert.True(account.CreateCloudQueueClient().GetQueueReference(name).Exists());
            Assert.True(account.CreateCloudBlobClient().GetContainerReference(name).Exists());
        }

        [Fact]
        public void TableAndQueueRejectConnectionStringWithoutAccountName()
        {
            Assert.Throws<ArgumentException>(() => CloudHelper.GetTableReference("table", "UseDevelopmentStorage=true"));
            Assert.Throws<ArgumentException>(() => CloudHelper.GetQueueReference("queue", "UseDevelopmentStorage=true"));
        }
    }
}
