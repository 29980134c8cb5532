
namespace QRCODE_TRANSPORT
{
    /// <summary>
    /// Carries the mail template (the whole letter) and the mail subject of the parameter table.
    /// </summary>
    public class MailDefinition
    {
        public string LETTRE_TYPE { get; set; }
        public string OBJET_MAIL { get; set; }
    }
}
