/*
 * Job date kinds. DALUser.ClearDate uses the member name as the column name.
 */
namespace GallaVo.ObroRio
{
    public enum JOB_DATE
    {
        StartDate,
        CompleteDate,
        DeleteDate,
        StatusDate
    }
}
