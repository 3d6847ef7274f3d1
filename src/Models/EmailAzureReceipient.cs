/*
 * Holds a recipient's email address and full name as given and trims surrounding whitespace each
 * time either is read.
 */
namespace VigilEmailAPI.Core.Models
{
    public class EmailAzureReceipient
    {
        #region Constructors

        private string _email;

        private string _fullname;

        /// <summary>
        /// With no arguments, a fixed default address and an empty name are used, so the trimming
        /// getters have a string to work on.
        /// </summary>
        public EmailAzureReceipient()
        {
            _email = "noreply@mailer.example";
            _fullname = "";
        }

        public EmailAzureReceipient(string email, string fullname)
        {
            Email = email;
            FullName = fullname;
        }

        public EmailAzureReceipient(string email)
        {
            Email = email;
            FullName = "";
        }
        #endregion Constructors

        #region Properties

        /// <summary>
        /// Only reads are trimmed; the stored value keeps any whitespace it was set with.
        /// </summary>
        public string FullName
        {
            get { return _fullname.Trim(); }
            set { _fullname = value; }
        }
        public string Email
        {
            get { return _email.Trim(); }
            set { _email = value; }
        }
        #endregion Properties
    }
}
