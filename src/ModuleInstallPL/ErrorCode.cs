namespace ModuleInstallPL
{
    /// <summary>
    /// The factory mode's exit codes, which App.OnExit returns.
    /// </summary>
    public enum ErrorCode : int
    {
        RECOVERABLE_DATA_RESTORE = 1,
        REBOOT = 2,
        INI_FILE_ERROR = 3,
    }
}
