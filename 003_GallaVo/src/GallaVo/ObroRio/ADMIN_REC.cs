/*
 * Holds one admin settings record: heartbeat, mail server and login, sender address, SMTP port,
 * and dates stored as strings.
 */
namespace GallaVo.ObroRio
{
    public struct ADMIN_REC
    {
        public int adminID;
        public int heartbeat;
        public int smtpPort;
        public string mailServer;
        public string emailFrom;
        public string mailUserName;
        public string mailUserPassword;
        public string createDate;
        public string updtDate;
    }
}
