/*
 * One tblUser row as filled by DALUser.GetUserRec. strRole holds the role's enum name, and dates
 * arrive as strings, empty when null.
 */
namespace GallaVo.ObroRio
{
    public struct USER_REC
    {
        public int userID;
        public string userName;
        public string displayName;
        public string password;
        public ROLE role;
        public string strRole;
        public string email;
        public string phone;
        public string mobilePhone;
        public string createDate;
        public string updtDate;
        public string deleteDate;
    }
}
