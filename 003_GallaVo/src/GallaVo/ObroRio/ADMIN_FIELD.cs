/*
 * Lists the six admin settings fields, from Heartbeat to SMTPPort.
 */
namespace GallaVo.ObroRio
{
    public enum ADMIN_FIELD
    {
        Heartbeat,
        MailServer,
        EmailFrom,
        MailUserName,
        MailUserPassword,
        SMTPPort
    }
}
