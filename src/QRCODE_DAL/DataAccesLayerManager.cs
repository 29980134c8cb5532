/*
 * Reads and writes a Firebird database for a QR-code mailing. It lists individuals by badge range,
 * records and clears which badges were already sent, and loads and saves the mail template and
 * mail server settings. All methods are static and share one DataConnectionOCS created on first
 * use. Plain queries go through its Select or Exec. Parameterised writes build an FbCommand on the
 * underlying Connection, open it, execute, and close it in finally. Every failure, including a
 * missing settings row, reaches the caller as a DataAccesLayerException whose message starts with
 * the failing method's name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using QRCODE_TRANSPORT;
using OCS;
using FirebirdSql.Data.FirebirdClient;

namespace QRCODE_DAL
{
    public class DataAccesLayerManager
    {
        /// <summary>
        /// Shared by every call in the process; the getter creates it on first access and returns
        /// the same instance afterwards.
        /// </summary>
        static DataConnectionOCS _con;
        public static DataConnectionOCS Connection
        {
            get { return _con??(_con=new DataConnectionOCS()); }
        }
        
        /// <summary>
        /// Returns the individuals whose badge lies between fromNumber and toNumber, both included,
        /// so (100, 105) covers badges 100 to 105 and (105, 100) returns an empty list. The INNER
        /// JOIN on REGIME drops anyone without a matching regime, while a missing division or
        /// responsible row just leaves those fields null.
        /// </summary>
        public static ICollection<IndividuInfo> GetIndividuEligible(int fromNumber, int toNumber)
        {
            try
            {
                // The int bounds are formatted straight into the SQL text, and text columns are
                // cast to ISO8859_1 varchars of fixed length before being read.
                string sqlRequest = @"SELECT cast(NOM as varchar(50)  character set ISO8859_1) as NOM, cast(PRENOM  as varchar(50)  character set ISO8859_1) AS PRENOM, BADGE AS NUMERO_BADGE, cast(D.DESIGNATION  as varchar(20)  character set ISO8859_1) AS DIVISION_NOM, cast(R.DESIGNATION  as varchar(20)  character set ISO8859_1) AS REGIME_NOM, cast(RP.RESPONSABLE as varchar(50)  character set ISO8859_1) AS RESPONSABLE_NOM, cast(RP.ADRESSE1 as varchar(50)  character set ISO8859_1) AS ADRESSE1, cast(RP.ADRESSE2  as varchar(50)  character set ISO8859_1) AS ADRESSE2, RP.CODE_POSTAL AS CODEPOSTAL, cast(RP.VILLE as varchar(30)  character set ISO8859_1) AS VILLE, I.SESSION, I.MOT_PASSE AS PWD, RP.MAIL FROM INDIVIDU I LEFT JOIN DIVISION D ON I.DIVISION = D.ID "+
                    $"INNER JOIN REGIME R on R.ID = I.REGIME LEFT JOIN RESPONSABLE RP on RP.ID = I.RESPONSABLE where I.BADGE between {fromNumber} and {toNumber};";
                                 

                // ToList runs the mapping inside the try, so a row-level error is wrapped like any
                // other; Field<string> gives null for a database null, but Field<Int32> on a null
                // badge throws.
                return Connection
                                .Select(sqlRequest)
                                .Rows
                                .Cast<DataRow>()
                                .Select(dr =>
                                {
                                    return new IndividuInfo()
                                    {
                                        Nom = dr.Field<string>("NOM")
                                        , Prenom = dr.Field<string>("PRENOM")
                                        , NumBadge = dr.Field<Int32>("NUMERO_BADGE")
                                        , Division = dr.Field<string>("DIVISION_NOM")
                                        , Regime = dr.Field<string>("REGIME_NOM")
                                        , Responsable = dr.Field<string>("RESPONSABLE_NOM")
                                        , Adress1 = dr.Field<string>("ADRESSE1")
                                        , Adress2 = dr.Field<string>("ADRESSE2")
                                        , CodePostal = dr.Field<string>("CODEPOSTAL")
                                        , Ville = dr.Field<string>("VILLE")
                                        , Session = dr.Field<string>("SESSION")
                                        , Password = dr.Field<string>("PWD")
                                        , ResponsableMail = dr.Field<string>("MAIL")
                                    };
                                })
                                .ToList();
            }
            catch (Exception e)
            {
                // Through CallerMemberName the message becomes "GetIndividuEligible Message
                // <original message>", and the original exception is kept as the inner one.
                throw new DataAccesLayerException(InformationTraceHelper.InfoTrace("Message "+e.Message), e);
                
            }
        }

        /// <summary>
        /// Lists every badge recorded in APP_QRCODE_INFO_BADGE_SENT; only name, first name, badge
        /// number and responsible mail are filled, and the other properties stay null.
        /// </summary>
        public static ICollection<IndividuInfo> GetIndividuQrcodeSended()
        {
            try
            {
                string sqlRequest = @"SELECT BADGE_NUM , NOM, PRENOM, MAIL_RESPONSABLE FROM APP_QRCODE_INFO_BADGE_SENT;";

                return Connection
                                .Select(sqlRequest)
                                .Rows
                                .Cast<DataRow>()
                                .Select(dr =>
                                {
                                    return new IndividuInfo()
                                    {
                                        Nom = dr.Field<string>("NOM")
                                        , Prenom = dr.Field<string>("PRENOM")
                                        , NumBadge = dr.Field<Int32>("BADGE_NUM")
                                        , ResponsableMail = dr.Field<string>("MAIL_RESPONSABLE")
                                    };
                                })
                                .ToList();
            }
            catch (Exception e)
            {
                throw new DataAccesLayerException(InformationTraceHelper.InfoTrace("Message " + e.Message), e);

            }
        }

        /// <summary>
        /// Deletes the sent record for one badge so it no longer appears in
        /// GetIndividuQrcodeSended; a badge with no record matches no row.
        /// </summary>
        public static void RestaureIndividuForSendMail(Int32 NumBadge)
        {
            try
            {
                string sqlRequest = $"DELETE FROM APP_QRCODE_INFO_BADGE_SENT WHERE BADGE_NUM = {NumBadge}";
                Connection.Exec(sqlRequest);
            }
            catch (Exception e)
            {
                throw new DataAccesLayerException(InformationTraceHelper.InfoTrace("Message " + e.Message), e);

            }
        }

        /// <summary>
        /// Records that a badge has been sent, which is the row GetIndividuQrcodeSended later reads
        /// and RestaureIndividuForSendMail removes.
        /// </summary>
        public static void AddIndividuQrcodeSended(IndividuInfo indiv)
        {
            try
            {

                using var cmd = new FbCommand(
                    "INSERT INTO APP_QRCODE_INFO_BADGE_SENT (BADGE_NUM , NOM, PRENOM, MAIL_RESPONSABLE) VALUES(@NUMBADGE, @NOM, @PRENOM, @RESPONSABLEMAIL);"
                   , Connection.Connection);
                // All four values are bound as VarChar parameters, the int badge number included,
                // rather than formatted into the SQL.
                cmd.Parameters.Add("@NUMBADGE",FbDbType.VarChar).Value = indiv.NumBadge;
                cmd.Parameters.Add("@NOM",FbDbType.VarChar).Value = indiv.Nom;
                cmd.Parameters.Add("@PRENOM",FbDbType.VarChar).Value = indiv.Prenom;
                cmd.Parameters.Add("@RESPONSABLEMAIL",FbDbType.VarChar).Value = indiv.ResponsableMail;
                // The shared connection is opened only for this command and closed again in
                // finally, so it is not left open between calls.
                Connection.Connection.Open();
                cmd.ExecuteNonQuery();
          
            }
            catch (Exception e)
            {
                throw new DataAccesLayerException(InformationTraceHelper.InfoTrace("Message " + e.Message), e);

            }
            finally
            {
                // The finally closes the connection whether the command succeeds or fails; the
                // state check skips Close when Open itself failed.
                if(Connection.Connection.State == ConnectionState.Open)
                {
                    Connection.Connection.Close();
                }
            }
        }

        /// <summary>
        /// Returns the mail template and subject from the first row of APP_QRCODE_PARAM; any
        /// further rows are ignored.
        /// </summary>
        public static MailDefinition GetMailDefinition()
        {
            try
            {
                var datatableOb = Connection.Select("SELECT a.LETTRE_TYPE, a.OBJET_MAIL FROM APP_QRCODE_PARAM a" );
                // With no row, the exception thrown in the else branch is caught by this same
                // method and wrapped again. The caller then sees "GetMailDefinition Message
                // GetMailDefinition PARAMETRES QRCODE NON DEFINI." with the first exception as
                // inner, and two errors are traced.
                if (datatableOb.Rows.Count > 0)
                {
                    return new MailDefinition()
                    {
                        LETTRE_TYPE = datatableOb.Rows[0].Field<string>("LETTRE_TYPE")
                        , OBJET_MAIL = datatableOb.Rows[0].Field<string>("OBJET_MAIL")
                    };
                }
                else throw new DataAccesLayerException(InformationTraceHelper.InfoTrace("PARAMETRES QRCODE NON DEFINI."));
            }
            catch (Exception e)
            {
                throw new DataAccesLayerException(InformationTraceHelper.InfoTrace("Message " + e.Message), e);

            }
        }

        /// <summary>
        /// The UPDATE has no WHERE, so it overwrites every row of APP_QRCODE_PARAM and stores
        /// nothing when the table is empty; the int port is bound as VarChar.
        /// </summary>
        public static void SaveMailProvider(MailProvider dataToSave)
        {
            try
            {

                using var cmd = new FbCommand(
                    "UPDATE APP_QRCODE_PARAM SET MAIL_HOST_NAME = @MAIL_HOST_NAME,  MAIL_PORT_NUMBER = @MAIL_PORT_NUMBER, MAIL_FROM_MAIL = @MAIL_FROM_MAIL, MAIL_USER_NAME = @MAIL_USER_NAME, MAIL_PASSWORD = @MAIL_PASSWORD;"
                   , Connection.Connection);
                cmd.Parameters.Add("@MAIL_HOST_NAME", FbDbType.VarChar).Value = dataToSave.Host;
                cmd.Parameters.Add("@MAIL_PORT_NUMBER", FbDbType.VarChar).Value = dataToSave.Port;
                cmd.Parameters.Add("@MAIL_FROM_MAIL",FbDbType.VarChar).Value = dataToSave.FromEmail;
                cmd.Parameters.Add("@MAIL_USER_NAME", FbDbType.VarChar).Value = dataToSave.CredentialUserName;
                cmd.Parameters.Add("@MAIL_PASSWORD", FbDbType.VarChar).Value = dataToSave.CredentialUserPassword;
                Connection.Connection.Open();
                cmd.ExecuteNonQuery();

            }
            catch (Exception e)
            {
                throw new DataAccesLayerException(InformationTraceHelper.InfoTrace("Message " + e.Message), e);

            }
            finally
            {
                if (Connection.Connection.State == ConnectionState.Open)
                {
                    Connection.Connection.Close();
                }
            }
        }

        /// <summary>
        /// Overwrites template and subject in every settings row; these are the values
        /// GetMailDefinition reads back from the first row.
        /// </summary>
        public static void SaveMailDefinition(MailDefinition dataToSave)
        {
            try
            {

                using var cmd = new FbCommand(
                    "UPDATE APP_QRCODE_PARAM SET LETTRE_TYPE = @MAIL,  OBJET_MAIL = @OBJETMAIL;"
                   , Connection.Connection);
                cmd.Parameters.Add("@MAIL",FbDbType.VarChar).Value = dataToSave.LETTRE_TYPE;
                cmd.Parameters.Add("@OBJETMAIL", FbDbType.VarChar).Value = dataToSave.OBJET_MAIL;
                Connection.Connection.Open();
                cmd.ExecuteNonQuery();

            }
            catch (Exception e)
            {
                throw new DataAccesLayerException(InformationTraceHelper.InfoTrace("Message " + e.Message), e);

            }
            finally
            {
                if (Connection.Connection.State == ConnectionState.Open)
                {
                    Connection.Connection.Close();
                }
            }
        }


        /// <summary>
        /// Reads the mail server settings from the first settings row; a null MAIL_PORT_NUMBER
        /// makes Field&lt;int&gt; throw, and that is wrapped like the missing-row case.
        /// </summary>
        public static MailProvider LoadMailProvider()
        {
            try
            {
                var datatableOb = Connection.Select("SELECT MAIL_HOST_NAME, MAIL_PORT_NUMBER, MAIL_FROM_MAIL, MAIL_USER_NAME, MAIL_PASSWORD FROM APP_QRCODE_PARAM;" );
                if (datatableOb.Rows.Count > 0)
                {
                    return new MailProvider()
                    {
                        Host = datatableOb.Rows[0].Field<string>("MAIL_HOST_NAME")
                        , Port = datatableOb.Rows[0].Field<int>("MAIL_PORT_NUMBER")
                        , FromEmail = datatableOb.Rows[0].Field<string>("MAIL_FROM_MAIL")
                        , CredentialUserName = datatableOb.Rows[0].Field<string>("MAIL_USER_NAME")
                        , CredentialUserPassword = datatableOb.Rows[0].Field<string>("MAIL_PASSWORD")
                    };
                }
                else throw new DataAccesLayerException(InformationTraceHelper.InfoTrace("PARAMETRES MailParam Non Definit."));
            }
            catch (Exception e)
            {
                throw new DataAccesLayerException(InformationTraceHelper.InfoTrace("Message " + e.Message), e);

            }
        }


        /// <summary>
        /// Issues the same five-column update as SaveMailProvider, with the same open, execute and
        /// close sequence.
        /// </summary>
        public static void SetMailParam(MailProvider mp)
        {
            try
            {

                using var cmd = new FbCommand(
                    "UPDATE APP_QRCODE_PARAM SET MAIL_HOST_NAME = @MAIL_HOST_NAME, MAIL_PORT_NUMBER = @MAIL_PORT_NUMBER,MAIL_FROM_MAIL = @MAIL_FROM_MAIL, MAIL_USER_NAME = @MAIL_USER_NAME, MAIL_PASSWORD = @MAIL_PASSWORD;"
                   , Connection.Connection);
                cmd.Parameters.Add("@MAIL_HOST_NAME", FbDbType.VarChar).Value = mp.Host;
                cmd.Parameters.Add("@MAIL_PORT_NUMBER", FbDbType.VarChar).Value = mp.Port;
                cmd.Parameters.Add("@MAIL_FROM_MAIL", FbDbType.VarChar).Value = mp.FromEmail;
                cmd.Parameters.Add("@MAIL_USER_NAME", FbDbType.VarChar).Value = mp.CredentialUserName;
                cmd.Parameters.Add("@MAIL_PASSWORD", FbDbType.VarChar).Value = mp.CredentialUserPassword;
                Connection.Connection.Open();
                cmd.ExecuteNonQuery();

            }
            catch (Exception e)
            {
                throw new DataAccesLayerException(InformationTraceHelper.InfoTrace("Message " + e.Message), e);

            }
            finally
            {
                if (Connection.Connection.State == ConnectionState.Open)
                {
                    Connection.Connection.Close();
                }
            }
        }
    }
}
