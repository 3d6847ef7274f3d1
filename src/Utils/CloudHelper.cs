/*
 * Builds Azure Storage table, queue and blob container references from a connection string,
 * creating the table, queue or container if it does not exist yet. Each getter has an overload
 * that takes a connection string and one that falls back to the shared static string read from an
 * environment variable. Every call parses the string again and creates a fresh client, so nothing
 * but that string is kept between calls.
 */
using System;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Blob;
using Microsoft.WindowsAzure.Storage.Queue;
using Microsoft.WindowsAzure.Storage.Table;

namespace VigilEmailAPI.Core.Utils
{
    public static class CloudHelper
    {
        /// <summary>
        /// Read once when the class is first used; if EMAIL_STORAGE_CONNECTION_STRING is unset, the
        /// built-in string after ?? is used instead.
        /// </summary>
        private static string _emailConnectionString = Environment.GetEnvironmentVariable("EMAIL_STORAGE_CONNECTION_STRING") ?? "DefaultEndpointsProtocol=https;AccountName=<storage-account-name>;AccountKey=<storage-account-key>";

        public static CloudTable GetTableReference(string tableName, string connectionString)
        {
            // Rejects only strings lacking AccountName; other malformed strings fail later inside
            // CloudStorageAccount.Parse.
            if (connectionString.IndexOf("AccountName") < 0)
                throw new ArgumentException("ConnectionString must be a valid storage account connection string");

            CloudStorageAccount storageAccount = CloudStorageAccount.Parse(connectionString);
            CloudTableClient tableClient = storageAccount.CreateCloudTableClient();
            CloudTable table = tableClient.GetTableReference(tableName);
            // CreateIfNotExists makes a storage request on every call, so each lookup costs a
            // round trip.
            table.CreateIfNotExists();
            return table;
        }

        public static CloudTable GetTableReference(string tableName)
        {
            return GetTableReference(tableName, _emailConnectionString);
        }

        public static CloudQueue GetQueueReference(string queueName, string connectionString)
        {
            if (connectionString.IndexOf("AccountName") < 0)
                throw new ArgumentException("ConnectionString must be a valid storage account connection string");

            CloudStorageAccount storageAccount = CloudStorageAccount.Parse(connectionString);
            CloudQueueClient queueClient = storageAccount.CreateCloudQueueClient();
            CloudQueue queue = queueClient.GetQueueReference(queueName);
            queue.CreateIfNotExists();
            return queue;
        }

        public static CloudQueue GetQueueReference(string queueName)
        {
            return GetQueueReference(queueName, _emailConnectionString);
        }

        /// <summary>
        /// Unlike the table and queue getters, this path skips the AccountName check and relies on
        /// Parse alone.
        /// </summary>
        public static CloudBlobContainer GetContainerReference(string containerName, string connectionString)
        {
            CloudBlobClient blobClient = GetClientReference(connectionString);
            CloudBlobContainer container = blobClient.GetContainerReference(containerName);
            container.CreateIfNotExists();
            return container;
        }

        public static CloudBlobContainer GetContainerReference(string containerName)
        {
            return GetContainerReference(containerName, _emailConnectionString);
        }

        public static CloudBlobClient GetClientReference(string connectionString)
        {
            CloudStorageAccount storageAccount = CloudStorageAccount.Parse(connectionString);
            return storageAccount.CreateCloudBlobClient();
        }
    }
}
