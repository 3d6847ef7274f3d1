using System.Collections.Generic;
using VigilEmailAPI.Core.Models;
using Xunit;

namespace VigilEmailAPI.Core.Tests
{
    public class ModelTests
    {
        [Fact]
        public void UniqueBatchIdentifierJoinsRecipientsThenSubject()
        {
            var email = new EmailAzureMessage
            {
                Recipients = new List<EmailAzureReceipient> { new EmailAzureReceipient("a@example.com"), new EmailAzureReceipient(" b@example.com ") },
                Subject = "Report"
            };

            Assert.Equal("a@example.com;b@example.com_Report", email.UniqueBatchIdentifier);
        }

        [Fact]
        public void ReceipientTrimsOnReadAndDefaultsToNoReplySender()
        {
            var receipient = new EmailAzureReceipient("  a@example.com ", " Ann Smith  ");
            var sender = new EmailAzureReceipient();

            Assert.Equal("a@example.com", receipient.Email);
            Assert.Equal("Ann Smith", receipient.FullName);
            Assert.Equal("noreply@mailer.example", sender.Email);
            Assert.Equal("", sender.FullName);
        }
    }
}
