using System.Text;
using Newtonsoft.Json;
using VigilEmailAPI.Core.Models;

namespace VigilEmailAPI.Core.Methods
{
    public class Messaging
    {
        /// <summary>
        /// Bodies at or above this character count, or whose JSON form takes at least this many
        /// UTF-8 bytes, go to blob storage instead of the queue.
        /// </summary>
        private const int MAX_MESSAGE_SIZE = 32000;

        public Messaging()
        {
        }

        public void Send(EmailAzureMessage email)
        {
            // Message too big to fit in a queue so we'll save it as a Blob
            // and replace the text in the message with the blob name. The queue limit counts the
            // serialized UTF-8 bytes, so multibyte or escaped characters count in full (the two
            // quotes aside).
            if (email.Message.Length >= MAX_MESSAGE_SIZE
                || Encoding.UTF8.GetByteCount(JsonConvert.ToString(email.Message)) - 2 >= MAX_MESSAGE_SIZE)
            {
                email.ConvertToBlobMessage();
            }

            email.AddToQueue();
        }
    }
}
