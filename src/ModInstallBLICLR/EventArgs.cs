using System;

namespace ModInstallBLICLR
{
    /// <summary>
    /// Asks for the disc or USB flash drive that holds a module.
    /// </summary>
    public class MediaRequiredEventArgs : EventArgs
    {
        public MediaRequiredEventArgs(string name, int index, int dialogType, int messageType)
        {
            Name = name;
            Index = index;
            DialogType = dialogType;
            MessageType = messageType;
        }

        public string Name { get; private set; }
        public int Index { get; private set; }
        public int DialogType { get; private set; }
        public int MessageType { get; private set; }
    }

    public class WarningEventArgs : EventArgs
    {
        public WarningEventArgs(EWarningType type)
        {
            Type = type;
        }

        public EWarningType Type { get; private set; }
    }

    /// <summary>
    /// Error1 is the engine's return code, Error2 the system's or the installer's code, and Error3
    /// the COMMON_ERROR_TYPE that picks the dialog.
    /// </summary>
    public class ErrorEventArgs : EventArgs
    {
        public ErrorEventArgs(int error1, int error2, int error3, string moduleName)
        {
            Error1 = error1;
            Error2 = error2;
            Error3 = error3;
            ModuleName = moduleName;
        }

        public int Error1 { get; private set; }
        public int Error2 { get; private set; }
        public int Error3 { get; private set; }
        public string ModuleName { get; private set; }
    }

    public class StatusChangedEventArgs : EventArgs
    {
        public StatusChangedEventArgs(EStep step, EResult result, string name)
        {
            Step = step;
            Result = result;
            Name = name;
        }

        public EStep Step { get; private set; }
        public EResult Result { get; private set; }
        public string Name { get; private set; }
    }

    public class ProgressChangedEventArgs : EventArgs
    {
        public ProgressChangedEventArgs(int progress)
        {
            Progress = progress;
        }

        public int Progress { get; private set; }
    }
}
