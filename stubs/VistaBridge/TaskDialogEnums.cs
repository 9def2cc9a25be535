// Stands in for the VistaBridge sample library's task dialog enums, with only the members that
// ModuleInstallPL uses.
using System;

namespace Microsoft.SDK.Samples.VistaBridge.Library
{
    [Flags]
    public enum TaskDialogStandardButtons
    {
        Ok = 0x1,
        Yes = 0x2,
        No = 0x4,
    }

    public enum TaskDialogStandardButton
    {
        None,
        Ok,
        Yes,
        No,
        Cancel,
    }

    public enum TaskDialogStandardIcon
    {
        Information,
        Warning,
        Error,
    }

    public enum TaskDialogExpandedInformationLocation
    {
        ExpandFooter,
    }
}
