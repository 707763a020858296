/*
 * Job destination choices, numbered 0 to 8 in declaration order.
 */
namespace GallaVo.ObroRio
{
    public enum JOB_DESTINATION
    {
        Eject,
        Reject,
        Hold,
        Feeder,
        Lam_Top,
        Lam_Bottom,
        Lam_Both,
        Lam_None,
        Lam_Any
    }
}
