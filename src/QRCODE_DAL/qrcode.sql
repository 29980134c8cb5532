/* The DAL's own tables: who was already sent a QR code, and the one parameter row (mail template,
   subject and SMTP settings) that the Save calls update. */
CREATE TABLE APP_QRCODE_INFO_BADGE_SENT (BADGE_NUM INTEGER, NOM VARCHAR(50), PRENOM VARCHAR(50), MAIL_RESPONSABLE VARCHAR(100));
CREATE TABLE APP_QRCODE_PARAM (LETTRE_TYPE BLOB SUB_TYPE TEXT, OBJET_MAIL VARCHAR(200), MAIL_HOST_NAME VARCHAR(100),
  MAIL_PORT_NUMBER INTEGER, MAIL_FROM_MAIL VARCHAR(100), MAIL_USER_NAME VARCHAR(100), MAIL_PASSWORD VARCHAR(100));

INSERT INTO APP_QRCODE_PARAM VALUES ('Bonjour,

Vous trouverez ci-joint le QR code de votre enfant.', 'Votre QR code', 'localhost', 25, 'qrcode@localhost', NULL, NULL);
COMMIT;
