using System;
using System.IO;
using System.Linq;
using VigilEmailAPI.Core.Methods;
using VigilEmailAPI.Core.Models;

namespace VigilEmailAPI.Core.Examples
{
    /// <summary>
    /// Queues one email from the default sender, with any files given as attachments, through the
    /// storage account named by EMAIL_STORAGE_CONNECTION_STRING.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length < 3)
            {
                Console.Error.WriteLine("usage: SendEmail <recipient>[,<recipient>...] <subject> <body> [file...]");
                return 1;
            }

            var email = new EmailAzureMessage
            {
                From = new EmailAzureReceipient(),
                Recipients = args[0].Split(',').Select(x => new EmailAzureReceipient(x)).ToList(),
                Subject = args[1],
                Message = args[2],
                MessageDate = DateTime.Now
            };

            foreach (var path in args.Skip(3))
            {
                using (var stream = File.OpenRead(path))
                {
                    email.AddAttachment(Path.GetFileName(path), stream);
                }
            }

            new Messaging().Send(email);

            Console.WriteLine("Batch: {0}", email.UniqueBatchIdentifier);
            Console.WriteLine("Message: {0} (blob address: {1})", email.Message, email.MessageIsBlobAddress);
            foreach (var attachment in email.Attachments)
            {
                Console.WriteLine("Attachment: {0} {1}", attachment.Filename, attachment.Url);
            }
            return 0;
        }
    }
}
