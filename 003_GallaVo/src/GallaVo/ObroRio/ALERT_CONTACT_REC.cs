/*
 * Holds one alert contact: ID, contact name, email, phone and mobile phone.
 */
namespace GallaVo.ObroRio
{
    public struct ALERT_CONTACT_REC
    {
        public int alertContactID;
        public string contact;
        public string email;
        public string phone;
        public string mobilePhone;
    }
}
