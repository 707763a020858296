namespace GallaVo.ObroRio
{
    /// <summary>
    /// Custom commands that BLLStatusMonitor sends to the Print Manager service controller
    /// (ServiceController.ExecuteCommand takes custom commands from 128 to 255).
    /// </summary>
    public enum ShellCodes
    {
        StartMoniter = 128,
        StopMonitor = 129,
        PauseMonitor = 130,
        ContinueMonitor = 131
    };
}
