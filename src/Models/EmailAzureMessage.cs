using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.WindowsAzure.Storage;
using Microsoft.WindowsAzure.Storage.Queue;
using Newtonsoft.Json;
using VigilEmailAPI.Core.Utils;

namespace VigilEmailAPI.Core.Models
{
    public class EmailAzureMessage
    {
        public EmailAzureReceipient From { get; set; }
        public bool ShouldSendImmediately { get; set; }
        public List<EmailAzureReceipient> Recipients { get; set; }

        public string Subject { get; set; }

        public string UniqueBatchIdentifier
        {
            get
            {
                var recipients = string.Join(";", Recipients.Select(x => x.Email));
                return string.Format("{0}_{1}", recipients, Subject);
            }
        }

        public string Message { get; set; }
        public DateTime MessageDate { get; set; }
        /// <summary>
        /// Set only by ConvertToBlobMessage; when true, Message holds a blob name in "emails"
        /// rather than body text.
        /// </summary>
        public bool MessageIsBlobAddress { get; private set; }
        public string EmailTemplateId { get; set; }
        public string ItemTemplateId { get; set; }

        [Obsolete]
        public string AttachmentFilename { get; set; }

        [Obsolete]
        public string AttachmentUrl { get; set; }

        public List<EmailAzureAttachment> Attachments
        {
            get { return _attachments; }
        }

        private readonly List<EmailAzureAttachment> _attachments;

        public EmailAzureMessage()
        {
            _attachments = new List<EmailAzureAttachment>();
        }

        /// <summary>
        /// Uploads the stream right away, so the blob exists even if the message is never queued.
        /// </summary>
        public void AddAttachment(string fileName, Stream fileStream)
        {
            var attachmentUrl = UploadAttachmentBlob(fileStream, fileName);

            _attachments.Add(new EmailAzureAttachment(fileName, attachmentUrl));
        }

        public void AddAttachment(string fileName, string fileUrl)
        {
            _attachments.Add(new EmailAzureAttachment(fileName, fileUrl));
        }

        /// <summary>
        /// Uses a lower-case GUID name with a .txt suffix so each body gets its own blob; Message
        /// changes only after the upload succeeds.
        /// </summary>
        internal void ConvertToBlobMessage()
        {
            // Convert the message to a blob so it can be referenced
            string blobName = string.Format("{0}.txt", Guid.NewGuid().ToString().ToLower());

            var container = CloudHelper.GetContainerReference("emails");
            var blockBlob = container.GetBlockBlobReference(blobName);
            blockBlob.UploadText(Message);

            MessageIsBlobAddress = true;
            Message = blobName;
        }

        /// <summary>
        /// Folds the legacy single attachment into Attachments first so it is included in the
        /// serialized message. Calling this twice adds it twice.
        /// </summary>
        internal void AddToQueue()
        {
            // Add the legacy single attachment to the attachment collection
            if (!string.IsNullOrEmpty(AttachmentFilename) && !string.IsNullOrEmpty(AttachmentUrl))
            {
                AddAttachment(AttachmentFilename, AttachmentUrl);
            }

            // Add the message to the cloud queue
            CloudQueue queue = CloudHelper.GetQueueReference("emailqueue");
            // Serializes the whole object, including Attachments and MessageIsBlobAddress, which
            // is what the reader sees.
            string serializedMessage = JsonConvert.SerializeObject(this);
            CloudQueueMessage message = new CloudQueueMessage(serializedMessage);
            queue.AddMessage(message);
        }

        /// <summary>
        /// Add an attachment blob to the storage container for use 
        /// as part of the Email message.
        /// </summary>
        private static string UploadAttachmentBlob(Stream file, string fileName)
        {
            var container = CloudHelper.GetContainerReference("attachments");
            var blockBlob = container.GetBlockBlobReference(fileName);

            // If the blob already exists then use a GUID as the name
            // and keep the last dot-separated part of the file name
            if (blockBlob.Exists())
            {
                // Keeps the last dot-separated part as the extension; "report.pdf" becomes
                // "<guid>.pdf", and a name with no dot yields "<guid>.<name>".
                fileName = Guid.NewGuid() + "." + fileName.Split('.').LastOrDefault();
                blockBlob = container.GetBlockBlobReference(fileName);
            }

            // Writes only if the name is still free, so a concurrent upload of the same name fails
            // with 409 Conflict instead of overwriting the other attachment.
            blockBlob.UploadFromStream(file, AccessCondition.GenerateIfNotExistsCondition());
            return blockBlob.Uri.ToString();
        }
    }
}
