/*
 * Job processing outcomes. Success is 0, and Unknown is fixed at 99.
 */
using System;

namespace GallaVo.ObroRio
{
    public enum JOB_PROCESS_STATE
    {
        Success,
        PrintersUnavailable,
        Exception,
        Unknown = 99
    }
}
