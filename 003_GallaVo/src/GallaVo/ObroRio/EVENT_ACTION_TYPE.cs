/*
 * Event action kinds. Invalid is 0, so a default-initialised value reads as Invalid.
 */
namespace GallaVo.ObroRio
{
    public enum EVENT_ACTION_TYPE
    {
        Invalid,
        Login,
        Logout,
        Add,
        Delete,
        Edit,
        SendMail,
        Restore,
        Set,
        Download,
        Shutdown,
        Overwrite,
        Backup,
        Clean
    };
}
