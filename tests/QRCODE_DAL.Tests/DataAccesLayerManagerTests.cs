/*
 * Tests the data access manager against a live database, covering four areas: pupil lookup by
 * badge range, recording and removing sent-mail records, saving and reloading the mail template
 * and SMTP settings, and wrapping database errors. Each test that writes captures or creates its
 * own rows first and undoes them in a finally block, so the tests can run in any order. The
 * assembly attribute below makes them run one at a time.
 */
using System.Data;
using System.Linq;
using FirebirdSql.Data.FirebirdClient;
using QRCODE_TRANSPORT;
using Xunit;

// The manager shares one static connection.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace QRCODE_DAL.Tests
{
    /// <summary>
    /// Runs against the database that scripts/setup-db.sh creates from stubs/ocs.sql and
    /// src/QRCODE_DAL/qrcode.sql; each test leaves the tables as it found them.
    /// </summary>
    public class DataAccesLayerManagerTests
    {
        [Fact]
        public void GetIndividuEligible_ReadsEveryFieldOfAPupil()
        {
            // Single requires the range 101 to 101 to return exactly one pupil, so both bounds are
            // inclusive.
            var p = DataAccesLayerManager.GetIndividuEligible(101, 101).Single();
            // Tuples let one Assert check several fields and report them together when they
            // differ; accented values check that text survives the round trip.
            Assert.Equal(("LEFÈVRE", "Hélène", 101, "3ème A", "Demi-pensionnaire"), (p.Nom, p.Prenom, p.NumBadge, p.Division, p.Regime));
            Assert.Equal(("Mme Lefèvre", "12 rue de l'Église", "Bâtiment B", "69003", "Lyon"), (p.Responsable, p.Adress1, p.Adress2, p.CodePostal, p.Ville));
            Assert.Equal(("2026", "pw101", "lefevre@example.org"), (p.Session, p.Password, p.ResponsableMail));
        }

        [Fact]
        public void GetIndividuEligible_LeftJoinsClassAndGuardian_DropsNoRegime_EmptyForReversedRange()
        {
            // The range 101 to 103 covers three badges, but only two come back.
            var pupils = DataAccesLayerManager.GetIndividuEligible(101, 103);
            // 103 has no regime.
            Assert.Equal(new[] { 101, 102 }, pupils.Select(p => p.NumBadge).OrderBy(b => b));
            var p = pupils.Single(i => i.NumBadge == 102);
            Assert.Equal("Noël", p.Prenom);
            // Badge 102 is kept even though every class and guardian column reads as null, which
            // shows those tables are left-joined.
            Assert.All(new[] { p.Division, p.Responsable, p.Adress1, p.Adress2, p.CodePostal, p.Ville, p.ResponsableMail }, Assert.Null);
            // Reversed bounds give an empty result, not an error.
            Assert.Empty(DataAccesLayerManager.GetIndividuEligible(103, 101));
        }

        [Fact]
        public void AddIndividuQrcodeSended_IsListedByGetIndividuQrcodeSended()
        {
            // Only four fields are set, and badge 901 is deleted in the finally block so the sent
            // table ends as it began.
            DataAccesLayerManager.AddIndividuQrcodeSended(new IndividuInfo { NumBadge = 901, Nom = "ESSAI", Prenom = "Élise", ResponsableMail = "essai@example.org" });
            try
            {
                var sent = DataAccesLayerManager.GetIndividuQrcodeSended().Single(s => s.NumBadge == 901);
                Assert.Equal(("ESSAI", "Élise", "essai@example.org"), (sent.Nom, sent.Prenom, sent.ResponsableMail));
            }
            finally
            {
                DataAccesLayerManager.RestaureIndividuForSendMail(901);
            }
        }

        [Fact]
        public void RestaureIndividuForSendMail_RemovesTheRecord_AndIgnoresABadgeWithNone()
        {
            DataAccesLayerManager.AddIndividuQrcodeSended(new IndividuInfo { NumBadge = 902, Nom = "ESSAI" });
            DataAccesLayerManager.RestaureIndividuForSendMail(902);
            Assert.DoesNotContain(DataAccesLayerManager.GetIndividuQrcodeSended(), s => s.NumBadge == 902);
            // The test fails if this second removal of a badge that is no longer recorded throws.
            DataAccesLayerManager.RestaureIndividuForSendMail(902);
        }

        [Fact]
        public void SaveMailDefinition_IsReadBackByGetMailDefinition()
        {
            // The current template is kept so the finally block can write it back.
            var before = DataAccesLayerManager.GetMailDefinition();
            try
            {
                // The embedded newlines and apostrophe check that the template is stored and read
                // back unchanged.
                DataAccesLayerManager.SaveMailDefinition(new MailDefinition { LETTRE_TYPE = "Chère famille,\n\nvoici le code.", OBJET_MAIL = "Code d'accès" });
                var read = DataAccesLayerManager.GetMailDefinition();
                Assert.Equal(("Chère famille,\n\nvoici le code.", "Code d'accès"), (read.LETTRE_TYPE, read.OBJET_MAIL));
            }
            finally
            {
                DataAccesLayerManager.SaveMailDefinition(before);
            }
        }

        [Fact]
        public void SaveMailProvider_AndSetMailParam_AreReadBackByLoadMailProvider()
        {
            var before = DataAccesLayerManager.LoadMailProvider();
            try
            {
                var saved = new MailProvider { Host = "smtp.saved.test", Port = 587, FromEmail = "from@saved.test", CredentialUserName = "saved", CredentialUserPassword = "pw1" };
                DataAccesLayerManager.SaveMailProvider(saved);
                // SaveMailProvider and SetMailParam both write settings that LoadMailProvider
                // reads back; the second write replaces the first.
                Assert.Equal(Fields(saved), Fields(DataAccesLayerManager.LoadMailProvider()));
                var set = new MailProvider { Host = "smtp.set.test", Port = 465, FromEmail = "from@set.test", CredentialUserName = "set", CredentialUserPassword = "pw2" };
                DataAccesLayerManager.SetMailParam(set);
                Assert.Equal(Fields(set), Fields(DataAccesLayerManager.LoadMailProvider()));
            }
            finally
            {
                DataAccesLayerManager.SaveMailProvider(before);
            }
        }

        /// <summary>
        /// A value tuple compares all five settings by value, which MailProvider itself does not
        /// offer.
        /// </summary>
        static (string, int, string, string, string) Fields(MailProvider p) => (p.Host, p.Port, p.FromEmail, p.CredentialUserName, p.CredentialUserPassword);

        [Fact]
        public void GetMailDefinition_AndLoadMailProvider_WithNoParameterRow_RaiseWithTheMemberName()
        {
            var definition = DataAccesLayerManager.GetMailDefinition();
            var provider = DataAccesLayerManager.LoadMailProvider();
            // Every parameter row is deleted. Each getter must then throw a wrapper whose message
            // starts with its own method name and a space, and whose inner exception is another
            // DataAccesLayerException.
            DataAccesLayerManager.Connection.Exec("DELETE FROM APP_QRCODE_PARAM");
            try
            {
                var e = Assert.Throws<DataAccesLayerException>(() => DataAccesLayerManager.GetMailDefinition());
                Assert.StartsWith("GetMailDefinition ", e.Message);
                Assert.IsType<DataAccesLayerException>(e.InnerException);
                e = Assert.Throws<DataAccesLayerException>(() => DataAccesLayerManager.LoadMailProvider());
                Assert.StartsWith("LoadMailProvider ", e.Message);
                Assert.IsType<DataAccesLayerException>(e.InnerException);
            }
            finally
            {
                // A row of default values is inserted, and the saved template and provider are
                // then written back into it.
                DataAccesLayerManager.Connection.Exec("INSERT INTO APP_QRCODE_PARAM DEFAULT VALUES");
                DataAccesLayerManager.SaveMailDefinition(definition);
                DataAccesLayerManager.SaveMailProvider(provider);
            }
        }

        [Fact]
        public void AFailingDatabaseCall_IsRethrownWithTheOriginalInside_AndLeavesTheConnectionClosed()
        {
            // The 51-character name is expected to be rejected by the database, as the assertions
            // below require.
            var tooLongName = new IndividuInfo { NumBadge = 903, Nom = new string('X', 51) };
            var e = Assert.Throws<DataAccesLayerException>(() => DataAccesLayerManager.AddIndividuQrcodeSended(tooLongName));
            Assert.StartsWith("AddIndividuQrcodeSended ", e.Message);
            // The Firebird exception is kept as the inner exception.
            Assert.IsType<FbException>(e.InnerException);
            // Even after the failure, the shared connection must be closed again.
            Assert.Equal(ConnectionState.Closed, DataAccesLayerManager.Connection.Connection.State);
        }

        [Fact]
        public void Convert_ASCII_UTF8_WidensEachUtf8ByteToOneChar()
        {
            // In UTF-8, é is the two bytes C3 and A9; each byte becomes one char, giving U+00C3
            // 'Ã' and U+00A9 '©'.
            Assert.Equal("Ã©", "é".Convert_ASCII_UTF8());
            // ASCII characters are one byte each in UTF-8, so the text comes back unchanged.
            Assert.Equal("QR code 42", "QR code 42".Convert_ASCII_UTF8());
        }
    }
}
