using VigilEmailAPI.Core.Models;

namespace VigilEmailAPI.Core.Methods
{
    public class Messaging
    {
        /// <summary>
        /// Bodies at or above this character count go to blob storage instead of the queue.
        /// </summary>
        private const int MAX_MESSAGE_SIZE = 32000;

        public Messaging()
        {
        }

        public void Send(EmailAzureMessage email)
        {
            // Message too big to fit in a queue so we'll save it as a Blob
            // and replace the text in the message with the blob name.
            if (email.Message.Length >= MAX_MESSAGE_SIZE)
            {
                email.ConvertToBlobMessage();
            }

            email.AddToQueue();
        }
    }
}
