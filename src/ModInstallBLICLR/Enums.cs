namespace ModInstallBLICLR
{
    /// <summary>
    /// Which install the engine runs. The numbers match Window1's own copy of this enum.
    /// </summary>
    public enum EInstallProcessPhase : int
    {
        EInstallProcessPhase_AuditUser = 0,
        EInstallProcessPhase_AfterOOBE = 1,
        EInstallProcessPhase_AuditFactory = 3,
    }

    /// <summary>
    /// The steps reported through StatusChangedEvent. EStep_CloseApplication is always the last.
    /// </summary>
    public enum EStep : int
    {
        EStep_Copy = 0,
        EStep_Install = 1,
        EStep_Finished = 2,
        EStep_USBFinished = 3,
        EStep_Reboot = 4,
        EStep_InboxCDInstall,
        EStep_InboxCDwWarningInstall,
        EStep_CloseApplication,
    }

    public enum EResult : int
    {
        SUCCESS,
        ERROR,
    }

    /// <summary>
    /// The answers that the event handlers hand back. NOTCALLED stands for an event with no
    /// handler.
    /// </summary>
    public enum EReturnValueFromPrompt : int
    {
        YESLastWaring0 = 0,
        YESInstall1 = 1,
        YESSkip2 = 2,
        NOTCALLED,
    }

    public enum EWarningType : int
    {
        DISC_MODULE_WARNING,
        RECOVERY_PARTITION_MODULE_WARNING,
        ON_OS_MODULE_WARNING,
    }

    public enum ETypeDialog : int
    {
        ETypeDialog_OkCancel,
    }

    public enum ETypeDialogMessage : int
    {
        ETypeDialogMessage_MEDIA_CHANGE,
        ETypeDialogMessage_INSERT_RECOVERY_DISK,
        ETypeDialogMessage_INSERT_RECOVERY_UFD,
        ETypeDialogMessage_ERROR_D3,
        ETypeDialogMessage_MEDIA_REMOVE,
        ETypeDialogMessage_MEDIA_REMOVE_UFD,
    }
}
