// Stands in for the VistaBridge sample library's task dialog controls, with only the members
// that ModuleInstallPL uses.
using System.Collections.ObjectModel;

namespace Microsoft.SDK.Samples.VistaBridge.Library
{
    public abstract class TaskDialogControl
    {
        public string Name { get; set; }
    }

    public class TaskDialogButton : TaskDialogControl
    {
        public string Text { get; set; }
        public bool ShowElevationIcon { get; set; }
    }

    public class DialogControlCollection<T> : Collection<T> where T : TaskDialogControl
    {
    }

    /// <summary>
    /// The button that closed the dialog: a custom button's Name, or a standard button.
    /// </summary>
    public class TaskDialogResult
    {
        public string CustomButtonClicked { get; internal set; }
        public TaskDialogStandardButton StandardButtonClicked { get; internal set; }
    }
}
