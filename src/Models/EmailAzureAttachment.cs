/*
 * Pairs an attachment's file name with the URL it can be read from; both are plain settable
 * properties.
 */
namespace VigilEmailAPI.Core.Models
{
    public class EmailAzureAttachment
    {
        public EmailAzureAttachment(string filename, string url)
        {
            Filename = filename;
            Url = url;
        }

        public string Filename { get; set; }
        public string Url { get; set; }
    }
}
