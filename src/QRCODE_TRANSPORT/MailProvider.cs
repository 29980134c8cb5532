
namespace QRCODE_TRANSPORT
{
    /// <summary>
    /// Carries the SMTP settings of the parameter table: host, port, sender address and credentials.
    /// </summary>
    public class MailProvider
    {
        public string Host { get; set; }
        public int Port { get; set; }
        public string FromEmail { get; set; }
        public string CredentialUserName { get; set; }
        public string CredentialUserPassword { get; set; }
    }
}
