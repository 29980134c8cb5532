/*
 * Carries one individual between the data layer and its callers: name, badge number, division,
 * regime, responsible person and address, session, password and mail. Queries of sent badges fill
 * only name, badge and mail.
 */
namespace QRCODE_TRANSPORT
{
    public class IndividuInfo
    {
        public string Nom { get; set; }
        public string Prenom { get; set; }
        public int NumBadge { get; set; }
        public string Division { get; set; }
        public string Regime { get; set; }
        public string Responsable { get; set; }
        public string Adress1 { get; set; }
        public string Adress2 { get; set; }
        public string CodePostal { get; set; }
        public string Ville { get; set; }
        public string Session { get; set; }
        public string Password { get; set; }
        public string ResponsableMail { get; set; }
    }
}
