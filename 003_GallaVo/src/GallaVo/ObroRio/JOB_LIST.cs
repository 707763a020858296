/*
 * One job list entry: zpsActionID, queue name, sender UUID and received date.
 */
namespace GallaVo.ObroRio
{
    public struct JOB_LIST
    {
        public int zpsActionID;
        public string queueName;
        public string senderUUID;
        public string receivedDate;
    } // JobList
}
