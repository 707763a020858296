/*
 * Holds one alert for a printer, with the contact's details, the message text and the alert date
 * as a string.
 */
namespace GallaVo.ObroRio
{
    public struct ALERT_REC
    {
        public int alertID;
        public int printerID;
        public string alertContact;
        public string alertEmail;
        public string alertPhone;
        public string alertMobilePhone;
        public string alertMsg;
        public string alertDate;
    }
}
