/*
 * Main progress window: it drives a CModuleInstall run and turns the installer's callbacks into
 * UI. On load it creates one static CModuleInstall for the mode chosen by the App flags,
 * subscribes to its media, warning, error, progress and status events, then calls Init and Run.
 * Handlers that need a dialog go through Dispatcher.Invoke, so the dialog runs on the window's
 * thread and its integer answer is handed back to the installer. Status steps lead to the reboot,
 * finish or close screens, or in factory mode only set App.ErrorCode. Dispose removes the same
 * handlers.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using System.ComponentModel;
using System.Configuration;
using System.Resources;
using System.IO;
using ModInstallBLICLR;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using Microsoft.SDK.Samples.VistaBridge.Library;

namespace ModuleInstallPL
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : Window, INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// ShowErrorScreen compares these codes with ErrorEventArgs.Error1 to choose the dialog
        /// that explains a failure.
        /// </summary>
        const int RETURN_MISSING_FI_SECTION = 89;
        const int RETURN_MISSING_RI_SECTION = 90;
        const int RETURN_NOCREATEINIFILE = 501;
        const int RETURN_ERRCPYMODS = 502;
        const int RETURN_ERRCPYMODSFRMDSC = 503;
        const int RETURN_ERRINSTALLMOD = 505;
        const int RETURN_COPYIDFDIR = 520;
        const int RETURN_COPYSNYHDRCV = 521;

        /// <summary>
        /// Shown as the error number when ShowWarningScreen receives a warning type it does not
        /// recognize.
        /// </summary>
        const int RETURN_MODINST_UNKNOWN = 599;

        /// <summary>
        /// Gives access to the shared static installer, which stays null until Window_Loaded
        /// creates it.
        /// </summary>
        public ModInstallBLICLR.CModuleInstall VRCModInstall { get { return ModInstall; } }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged for the bindable properties below. Does nothing when no one has
        /// subscribed.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Set from OnProgressChanged with the progress value the installer reports.
        /// </summary>
        public int CurrentProgress
        {
            get { return _CurrentProgress; }
            set
            {
                _CurrentProgress = value;
                NotifyPropertyChanged("CurrentProgress");
            }
        }

        /// <summary>
        /// OnStatusChanged sets this from IDS_COPYING during copying and from IDS_PROGRESS_TEXT
        /// while a module is installed.
        /// </summary>
        public string CurrentStatus
        {
            get { return _CurrentStatus; }
            set
            {
                _CurrentStatus = value;
                NotifyPropertyChanged("CurrentStatus");
            }
        }

        /// <summary>
        /// Holds the IDS_PROGRESS_PERCENT text formatted with the current progress.
        /// Window_Initialized sets it to the 0 value first.
        /// </summary>
        public string Percent
        {
            get { return percent; }
            set
            {
                percent = value;
                NotifyPropertyChanged("Percent");
            }
        }

        public string MainCaptionText
        {
            get { return mainCaptionText; }
            set
            {
                mainCaptionText = value;
                NotifyPropertyChanged("MainCaptionText");
            }
        }
        public string MainInstructionText
        {
            get { return mainInstructionText; }
            set
            {
                mainInstructionText = value;
                NotifyPropertyChanged("MainInstructionText");
            }
        }
        /// <summary>
        /// Resource file names passed to LocalizationManager lookups. The inbox file supplies texts
        /// that are used only in inbox CD mode.
        /// </summary>
        String ResouceXMLFile = "startup_content.xml";
        String InboxResouceXMLFile = "inboxcd_content.xml";
        private string _CurrentStatus = "";
        private string percent = "";
        /// <summary>
        /// Static so that it outlives this window. Window_Loaded creates it only while it is null,
        /// and Dispose detaches the handlers but leaves the instance in place.
        /// </summary>
        private static ModInstallBLICLR.CModuleInstall ModInstall = null;
        private static volatile CDisableSleepMode DisableSleepMode = new CDisableSleepMode();

        public System.Windows.Media.SolidColorBrush FooterColor
        {
            get { return _footerColoer; }
            set
            {
                _footerColoer = value;
                NotifyPropertyChanged("FooterColor");
            }
        }

        public System.Windows.Media.SolidColorBrush MainInstruction
        {
            get { return _mainInstruction; }
            set
            {
                _mainInstruction = value;
                NotifyPropertyChanged("MainInstruction");
            }
        }

        /// <summary>
        /// Child pages are kept in fields. MediaChangePage and ErrorDisplayPage are reused when
        /// non-null and set back to null after each of their dialogs closes.
        /// </summary>
        FinishWindow LastPage;
        FinishWindow_UFD LastPage_UFD;
        RebootWindow RebootPage;
        MediaChangeWindow MediaChangePage;
        ErrorDisplay ErrorDisplayPage;
        private string mainCaptionText = "";

        private string mainInstructionText = "";
        private System.Windows.Media.SolidColorBrush _footerColoer = new System.Windows.Media.SolidColorBrush();
        private System.Windows.Media.SolidColorBrush _mainInstruction = new System.Windows.Media.SolidColorBrush();

        /// <summary>
        /// Builds an informational task dialog from fixed startup content strings, with an OK
        /// button and one extra custom button, and shows it without reading the result.
        /// </summary>
        private void ShowTaskDialog(string xmlfile, int Type)
        {
            TaskDialog dialog = new TaskDialog();
            String caption = acc.ReadResourceValue(ResouceXMLFile, "IDS_PLUGIN_CAPTION");
            String instruction = acc.ReadResourceValue(ResouceXMLFile, "IDS_DISC0");
            String content = acc.ReadResourceValue(ResouceXMLFile, "IDS_FIRST_TSKDLG_CAPTION");
            String checkbox = acc.ReadResourceValue(ResouceXMLFile, "IDS_NO_TEXT");
            String SkipButtonLabel = acc.ReadResourceValue(ResouceXMLFile, "IDS_NO_TEXT");
            dialog.Caption = caption;
            dialog.Instruction = instruction;
            dialog.Content = content;
            dialog.CheckBoxText = checkbox;
            dialog.HyperlinksEnabled = false;
            dialog.Cancelable = true;
            dialog.ExpansionMode = TaskDialogExpandedInformationLocation.ExpandFooter;
            dialog.MainIcon = TaskDialogStandardIcon.Information;
            dialog.StandardButtons = TaskDialogStandardButtons.Ok;
            dialog.Width = 240;

            // Custom Buttons for Advanced Dialog
            TaskDialogButton button2 = new TaskDialogButton { Name = "Back", Text = SkipButtonLabel, ShowElevationIcon = false };
            dialog.Controls.Add(button2);
            dialog.Show();
        }
        /// <summary>
        /// Shared error dialog that adds the error numbers to the content. Example: ErrorCode 505
        /// and ErrorCode2 7 append two newlines, then the IDS_ERROR_NUM text with 505 in its {0}
        /// slot, then ":7". A zero code adds nothing, so 0, 0 shows only the given text.
        /// </summary>
        private void ShowErrorTaskDialog(string caption, string instruction, string content, int ErrorCode, int ErrorCode2)
        {
            TaskDialog dialog = new TaskDialog();

            string _errors = "\n\n";
            if (ErrorCode != 0) //we recorded error
            {
                _errors += acc.ReadResourceValue(ResouceXMLFile, "IDS_ERROR_NUM");
                content += string.Format(_errors, ErrorCode);
            }
            if (ErrorCode2 != 0)
            {
                content += string.Format(":{0}", ErrorCode2);
            }

            dialog.Caption = caption;
            dialog.Instruction = instruction;
            dialog.Content = content;
            dialog.HyperlinksEnabled = false;
            dialog.Cancelable = true;
            dialog.MainIcon = TaskDialogStandardIcon.Error;
            dialog.StandardButtons = TaskDialogStandardButtons.Ok;
            dialog.Width = 240;
            dialog.Show();
        }
        /// <summary>
        /// Asks whether to install the named module, with Install and Skip buttons. Skip opens a
        /// Yes/No confirmation: Yes returns YESSkip2, and No shows the first dialog again. Install
        /// returns YESInstall1, and closing the dialog any other way returns YESLastWaring0.
        /// </summary>
        private int ShowInboxTaskDialog1(string  ModuleName)
        {
            String caption = acc.ReadResourceValue(ResouceXMLFile, "ApplicationName");
            String instruction = acc.ReadResourceValue(InboxResouceXMLFile, "IDS_OFFICE_DLG_MSG1_INBOXCD");
            String content = acc.ReadResourceValue(InboxResouceXMLFile, "IDS_OFFICE_DLG_MSG2_INBOXCD");

            content += "\n\n";
            content += acc.ReadResourceValue(InboxResouceXMLFile, "IDS_OFFICE_DLG_MSG2_INBOXCD_1");
            TaskDialog dialog = new TaskDialog();
            dialog.Caption = caption;
            dialog.Instruction = instruction;
            dialog.Instruction += "\n" + ModuleName + "\n";
            dialog.Content = content;
            dialog.MainIcon = TaskDialogStandardIcon.Information;
            DialogControlCollection<TaskDialogControl> buttons = dialog.Controls;
            // Clicks are identified by comparing result.CustomButtonClicked with each button's
            // Name, so "OK" and "Skip" must stay distinct.
            TaskDialogButton installButton = new TaskDialogButton { Name = "OK", Text = acc.ReadResourceValue(InboxResouceXMLFile, "IDS_TEXT_OK_INBOXCD") };
            buttons.Add(installButton);
            TaskDialogButton skipButton = new TaskDialogButton { Name = "Skip", Text = acc.ReadResourceValue(InboxResouceXMLFile, "IDS_TEXT_SKIP_INBOXCD"), ShowElevationIcon = false };
            buttons.Add(skipButton);
            TaskDialogResult result;
            int askagain;
            // Repeats while Skip was pressed but not confirmed. The user leaves only by
            // installing, confirming the skip, or closing the dialog.
            do
            {
                result = dialog.Show();
                if (result.CustomButtonClicked == skipButton.Name)
                {
                    caption = acc.ReadResourceValue(ResouceXMLFile, "ApplicationName");
                    string msg1 = acc.ReadResourceValue(InboxResouceXMLFile, "IDS_SKIP_DLG_MSG1_INBOXCD");
                    instruction = string.Format("{0}\n{1}", msg1, ModuleName);
                    content = acc.ReadResourceValue(InboxResouceXMLFile, "IDS_SKIP_DLG_MSG2_INBOXCD");
                    content += acc.ReadResourceValue(InboxResouceXMLFile, "IDS_SKIP_DLG_MSG2_INBOXCD_1");
                    askagain = WarningErrorTaskDialog(caption, instruction, content);
                    // WarningErrorTaskDialog reports Yes as YESInstall1. Here that means the user
                    // confirmed the skip, so the skip value is returned.
                    if (askagain == System.Convert.ToInt32(ModInstallBLICLR.EReturnValueFromPrompt.YESInstall1))
                    {
                        return System.Convert.ToInt32(ModInstallBLICLR.EReturnValueFromPrompt.YESSkip2);
                    }
                }
            } while (result.CustomButtonClicked == skipButton.Name);
            if (result.CustomButtonClicked == installButton.Name)
            {
                return System.Convert.ToInt32(ModInstallBLICLR.EReturnValueFromPrompt.YESInstall1);
            }
            else
            {
                return System.Convert.ToInt32(ModInstallBLICLR.EReturnValueFromPrompt.YESLastWaring0);
            }
        }
        /// <summary>
        /// Shows the not-installed notice as an error dialog with no error numbers. Returns
        /// YESInstall1 whatever the user does.
        /// </summary>
        private int ShowInstallAfterOOBEModuleWarningDialog(string ModuleName)
        {
            String caption = acc.ReadResourceValue(ResouceXMLFile, "ApplicationName");
            string msg1 = acc.ReadResourceValue(InboxResouceXMLFile, "IDS_NOTINSTALLED_DLG_MSG1_INBOXCD");
            string instruction = string.Format("{0}\n{1}", msg1, ModuleName);
            string content = acc.ReadResourceValue(InboxResouceXMLFile, "IDS_NOTINSTALLED_DLG_MSG2_INBOXCD");
            ShowErrorTaskDialog(caption, instruction, content, 0, 0);
            return System.Convert.ToInt32(ModInstallBLICLR.EReturnValueFromPrompt.YESInstall1);
        }
        private void InfoErrorTaskDialog(string caption, string instruction, string content)
        {
            TaskDialog dialog = new TaskDialog();
            dialog.Caption = caption;
            dialog.Instruction = instruction;
            dialog.Content = content;
            dialog.HyperlinksEnabled = false;
            dialog.Cancelable = true;
            dialog.MainIcon = TaskDialogStandardIcon.Information;
            dialog.StandardButtons = TaskDialogStandardButtons.Ok;
            dialog.Width = 240;
            dialog.Show();
        }
        /// <summary>
        /// Yes/No warning with empty content. Through WarningErrorTaskDialog, Yes gives YESInstall1
        /// and anything else gives YESSkip2.
        /// </summary>
        private int ShowWaningOSTaskDialog()
        {
            String caption = acc.ReadResourceValue(ResouceXMLFile, "ApplicationName");
            String instruction = acc.ReadResourceValue(ResouceXMLFile, "IDS_WARNING_OS");
            return WarningErrorTaskDialog(caption, instruction, "");
        }
        /// <summary>
        /// Any result other than Yes, including cancelling the dialog, is reported as YESSkip2.
        /// </summary>
        private int WarningErrorTaskDialog(string caption, string instruction, string content)
        {
            TaskDialog dialog = new TaskDialog();
            dialog.Caption = caption;
            dialog.Instruction = instruction;
            dialog.Content = content;
            dialog.HyperlinksEnabled = false;
            dialog.Cancelable = true;
            dialog.MainIcon = TaskDialogStandardIcon.Warning;
            dialog.StandardButtons = TaskDialogStandardButtons.Yes | TaskDialogStandardButtons.No;
            dialog.Width = 240;

            TaskDialogResult result = dialog.Show();
            //if remove is selected
            if (result.StandardButtonClicked == TaskDialogStandardButton.Yes)
            {
                return System.Convert.ToInt32(ModInstallBLICLR.EReturnValueFromPrompt.YESInstall1);
            }
            else
            {
                //otherwise keep
                return System.Convert.ToInt32(ModInstallBLICLR.EReturnValueFromPrompt.YESSkip2);
            }
        }
        /// <summary>
        /// Dialog for a failed read from the recovery partition. Both codes pass unchanged to
        /// ShowErrorTaskDialog.
        /// </summary>
        private void ShowFileReadErrorRecoveryPartitionTaskDialog(int ErrorCode, int ErrorCode2)
        {
            String caption = acc.ReadResourceValue(ResouceXMLFile, "ApplicationName");
            String instruction = acc.ReadResourceValue(ResouceXMLFile, "IDS_ERR_COMM_RDVD_MOD_READ_CAPTION");
            String content = acc.ReadResourceValue(ResouceXMLFile, "IDS_ERR_COMM_RDVD_MOD_READ");
            ShowErrorTaskDialog(caption, instruction, content, ErrorCode, ErrorCode2);
        }
        /// <summary>
        /// Dialog for a failed read from the media. Both codes pass unchanged to
        /// ShowErrorTaskDialog.
        /// </summary>
        private void ShowFileReadErrorMediaTaskDialog(int ErrorCode, int ErrorCode2)
        {
            String caption = acc.ReadResourceValue(ResouceXMLFile, "ApplicationName");
            String instruction = acc.ReadResourceValue(ResouceXMLFile, "IDS_ERR_COMM_RDVD_READ_CAPTION");
            String content = acc.ReadResourceValue(ResouceXMLFile, "IDS_ERR_COMM_RDVD_READ");
            ShowErrorTaskDialog(caption, instruction, content, ErrorCode, ErrorCode2);
        }
        /// <summary>
        /// Install failure the user can recover from. The module name sits on its own line between
        /// two resource texts, with a blank line before the second text.
        /// </summary>
        private void ShowApplicationInstallErrorRecoverableTaskDialog(string ModuleName, int ErrorCode, int ErrorCode2)
        {
            String caption = acc.ReadResourceValue(ResouceXMLFile, "ApplicationName");
            String instruction = acc.ReadResourceValue(ResouceXMLFile, "IDS_ERR_COMM_MODULE_INST_CAPTION");
            String content = acc.ReadResourceValue(ResouceXMLFile, "IDS_ERR_COMM_MODULE_INST");
            String content1 = acc.ReadResourceValue(ResouceXMLFile, "IDS_ERR_COMM_MODULE_INST_1");
            string _content = string.Format("{0}\n{1}\n\n{2}", content, ModuleName, content1);
            ShowErrorTaskDialog(caption, instruction, _content, ErrorCode, ErrorCode2);
        }
        /// <summary>
        /// Same layout as the recoverable case but built from the INST2 texts.
        /// </summary>
        private void ShowApplicationInstallErrorNotRecoverableTaskDialog(string ModuleName, int ErrorCode, int ErrorCode2)
        {
            String caption = acc.ReadResourceValue(ResouceXMLFile, "ApplicationName");
            String instruction = acc.ReadResourceValue(ResouceXMLFile, "IDS_ERR_COMM_MODULE_INST_CAPTION");
            String content = acc.ReadResourceValue(ResouceXMLFile, "IDS_ERR_COMM_MODULE_INST2");
            String content1 = acc.ReadResourceValue(ResouceXMLFile, "IDS_ERR_COMM_MODULE_INST2_1");
            string _content = string.Format("{0}\n{1}\n\n{2}", content, ModuleName, content1);
            ShowErrorTaskDialog(caption, instruction, _content, ErrorCode, ErrorCode2);
        }
        /// <summary>
        /// Used by ShowErrorScreen for the configuration-file return codes 89, 90 and 501.
        /// </summary>
        private void ShowInvalidConfigurationFileTaskDialog(int ErrorCode, int ErrorCode2)
        {
            String caption = acc.ReadResourceValue(ResouceXMLFile, "ApplicationName");
            String instruction = acc.ReadResourceValue(ResouceXMLFile, "IDS_ERR_COMM_GENERIC_CAPTION");
            String content = acc.ReadResourceValue(ResouceXMLFile, "IDS_ERROR0");
            ShowErrorTaskDialog(caption, instruction, content, ErrorCode, ErrorCode2);
        }
        /// <summary>
        /// Joins the two D3 texts with a newline before adding the error numbers.
        /// </summary>
        private void ShowInvalidModelTaskDialog(int ErrorCode, int ErrorCode2)
        {
            String caption = acc.ReadResourceValue(ResouceXMLFile, "ApplicationName");
            String instruction = acc.ReadResourceValue(ResouceXMLFile, "IDS_ERROR_D3_CAPTION");
            String content = acc.ReadResourceValue(ResouceXMLFile, "IDS_ERROR_D3");
            String content1 = acc.ReadResourceValue(ResouceXMLFile, "IDS_ERROR_D3_1");
            string _content = string.Format("{0}\n{1}", content, content1);
            ShowErrorTaskDialog(caption, instruction, _content, ErrorCode, ErrorCode2);
        }
        /// <summary>
        /// ShowWarningScreen calls this with 1, 2 or 3 as the error number, depending on the
        /// warning type.
        /// </summary>
        private void ShowInvalidMediaInsertedTaskDialog(int ErrorCode, int ErrorCode2)
        {
            string caption = acc.ReadResourceValue(ResouceXMLFile, "ApplicationName");
            string instruction = acc.ReadResourceValue(ResouceXMLFile, "IDS_INVALID_MEDIA_CAPTION");
            string content = acc.ReadResourceValue(ResouceXMLFile, "IDS_INVALID_MEDIA");
            ShowErrorTaskDialog(caption, instruction, content, ErrorCode, ErrorCode2);
        }
        private void ShowGenericErrorTaskDialog(int ErrorCode, int ErrorCode2)
        {
            string caption = acc.ReadResourceValue(ResouceXMLFile, "ApplicationName");
            string instruction = acc.ReadResourceValue(ResouceXMLFile, "IDS_ERR_COMM_GENERIC_CAPTION");
            string content = acc.ReadResourceValue(ResouceXMLFile, "IDS_ERR_COMM_GENERIC");
            ShowErrorTaskDialog(caption, instruction, content, ErrorCode, ErrorCode2);
        }
        /// <summary>
        /// Shows the reboot page modally. The page reads its texts from the same resource file as
        /// this window.
        /// </summary>
        private void ShowRebootScreen(object arg)
        {
            RebootPage = new RebootWindow();
            RebootPage.Owner = this;
            //copy values from parent so the pages look like the parent
            RebootPage.ResouceXMLFile = this.ResouceXMLFile;
            RebootPage.ShowDialog();
        }
        /// <summary>
        /// Maps each known warning type to the invalid-media dialog with its own number: 1 for the
        /// recovery partition, 2 for the disc, 3 for the OS. Any other type gets the generic dialog
        /// with 599. Always returns 0, so the installer never receives a choice from a warning.
        /// </summary>
        private int ShowWarningScreen(object arg)
        {
            ModInstallBLICLR.WarningEventArgs wargs = (ModInstallBLICLR.WarningEventArgs)arg;
            //Show the proper Dialog for the error code and return
            if (wargs.Type.Equals(ModInstallBLICLR.EWarningType.DISC_MODULE_WARNING))//Warning on Module install
            {
                ShowInvalidMediaInsertedTaskDialog(2, 0);
                return 0;
            }
            if (wargs.Type.Equals(ModInstallBLICLR.EWarningType.RECOVERY_PARTITION_MODULE_WARNING))
            {
                ShowInvalidMediaInsertedTaskDialog(1, 0);
                return 0;
            }
            if (wargs.Type.Equals(ModInstallBLICLR.EWarningType.ON_OS_MODULE_WARNING))//Warning on install on the OS
            {
                ShowInvalidMediaInsertedTaskDialog(3, 0);
                return 0;
            }
            ShowGenericErrorTaskDialog(RETURN_MODINST_UNKNOWN, 0);

            return 0;
        }
        /// <summary>
        /// In factory mode the ErrorDisplay window is shown with the raw event data. Otherwise
        /// Error1 selects a task dialog. Returns 0 in every case.
        /// </summary>
        private int ShowErrorScreen(object arg)
        {
            int result = 0;
            ModInstallBLICLR.ErrorEventArgs wargs = (ModInstallBLICLR.ErrorEventArgs)arg;
            if (App.EnableFactoryMode == true)
            {
                if (ErrorDisplayPage == null)
                {
                    ErrorDisplayPage = new ErrorDisplay();
                }
                ErrorDisplayPage.Owner = this;
                //copy values from parent so the pages look like the parent
                ErrorDisplayPage.ResouceXMLFile = this.ResouceXMLFile;
                ErrorDisplayPage.args = wargs;
                ErrorDisplayPage.ShowDialog();
                // Set to null so the next error builds a new window, because a WPF window cannot
                // be shown again after it has closed.
                ErrorDisplayPage = null;
            }
            else
            {
                switch (wargs.Error1)
                {
                    // For install errors, Error3 holds a COMMON_ERROR_TYPE value. It selects the
                    // recoverable, unrecoverable, disc-read or recovery-partition-read dialog, and
                    // any other value falls back to the generic dialog.
                    case RETURN_ERRINSTALLMOD://RET = Install module error
                        {
                            if (wargs.Error3 == System.Convert.ToInt32(COMMON_ERROR_TYPE.CET_RECOVERABLE_MOD_INST))
                                this.ShowApplicationInstallErrorRecoverableTaskDialog(wargs.ModuleName, wargs.Error1, wargs.Error2);
                            else if (wargs.Error3 == System.Convert.ToInt32(COMMON_ERROR_TYPE.CET_MOD_INST))
                                this.ShowApplicationInstallErrorNotRecoverableTaskDialog(wargs.ModuleName, wargs.Error1, wargs.Error2);
                            else if (wargs.Error3 == System.Convert.ToInt32(COMMON_ERROR_TYPE.CET_DISC_READ))
                                this.ShowFileReadErrorMediaTaskDialog(wargs.Error1, wargs.Error2);
                            else if (wargs.Error3 == System.Convert.ToInt32(COMMON_ERROR_TYPE.CET_DISC_MOD_READ))
                                this.ShowFileReadErrorRecoveryPartitionTaskDialog(wargs.Error1, wargs.Error2);
                            else
                                ShowGenericErrorTaskDialog(wargs.Error1, wargs.Error2);
                            break;
                        }
                    case RETURN_MISSING_FI_SECTION://RET=Configuration file error
                    case RETURN_MISSING_RI_SECTION://RET=Configuration file error
                    case RETURN_NOCREATEINIFILE://RET=Configuration file error
                        {
                            ShowInvalidConfigurationFileTaskDialog(wargs.Error1, wargs.Error2);
                            break;
                        }
                    case RETURN_ERRCPYMODS://RET= Error copying mods from the recovery partion
                    case RETURN_COPYIDFDIR://RET=Error copying files
                    case RETURN_COPYSNYHDRCV://RET=Error copying files
                        {
                            this.ShowFileReadErrorRecoveryPartitionTaskDialog(wargs.Error1, wargs.Error2);
                            break;
                        }
                    case RETURN_ERRCPYMODSFRMDSC://RET=Unable to copy module from disc
                        {
                            this.ShowFileReadErrorMediaTaskDialog(wargs.Error1, wargs.Error2);
                            break;
                        }
                    default:
                        {
                            ShowGenericErrorTaskDialog(wargs.Error1, wargs.Error2);
                            break;
                        }
                }
            }

            return result;
        }
        /// <summary>
        /// OnStatusChanged queues this with BeginInvoke. Dispose detaches the installer handlers
        /// before the window closes, so no further callbacks reach this window.
        /// </summary>
        private int CloseApplication(object arg)
        {
            // The application should shutdown after SilentInstall mode completed
            Dispose();
            this.Close();
            return 0;
        }
        /// <summary>
        /// Runs on the UI thread through OnStatusChanged. The prompt value it returns goes back to
        /// the installer.
        /// </summary>
        private int ShowInstallAfterOOBEWarningScreen(object arg)
        {
            ModInstallBLICLR.StatusChangedEventArgs wargs = (ModInstallBLICLR.StatusChangedEventArgs)arg;
            return ShowInstallAfterOOBEModuleWarningDialog(wargs.Name);
        }
        /// <summary>
        /// Runs on the UI thread through OnStatusChanged. ShowInboxTaskDialog1's answer becomes the
        /// installer's return value.
        /// </summary>
        private int ShowInstallAfterOOBEScreen(object arg)
        {
            ModInstallBLICLR.StatusChangedEventArgs wargs = (ModInstallBLICLR.StatusChangedEventArgs)arg;
            return ShowInboxTaskDialog1(wargs.Name);
        }
        /// <summary>
        /// Hides the progress window and shows the finish page modally. The hidden window stays as
        /// the page's owner.
        /// </summary>
        private void ShowEndScreen(object arg)
        {
            LastPage = new FinishWindow();
            this.Visibility = Visibility.Hidden;
            LastPage.Owner = this;
            LastPage.ShowDialog();
        }
        private void ShowEndScreenUFD(object arg)
        {
            LastPage_UFD = new FinishWindow_UFD();
            this.Visibility = Visibility.Hidden;
            LastPage_UFD.Owner = this;
            LastPage_UFD.ShowDialog();
        }
        /// <summary>
        /// Shows the media change window modally and converts its dialog result: true becomes
        /// YESInstall1, false becomes YESSkip2, and null becomes NOTCALLED.
        /// </summary>
        private int ShowDiscInsertScreen(object arg)
        {
            ModInstallBLICLR.MediaRequiredEventArgs margs = (ModInstallBLICLR.MediaRequiredEventArgs)arg;
            int rc = 0;

            if (MediaChangePage == null)
                MediaChangePage = new MediaChangeWindow();

            MediaChangePage.Owner = this;
            //copy values from parent so the pages look like the parent
            MediaChangePage.ResouceXMLFile = this.ResouceXMLFile;
            MediaChangePage.args = margs;
            // Button and message types come from the installer event, so the page shows exactly
            // the buttons and message requested.
            MediaChangePage.ButtonType = margs.DialogType;
            MediaChangePage.MessageType = margs.MessageType;

            Nullable<bool> mca = MediaChangePage.ShowDialog();
            if (mca != null && (bool)mca)
            {
                rc = System.Convert.ToInt32(ModInstallBLICLR.EReturnValueFromPrompt.YESInstall1);
            }
            else if (mca != null && !(bool)mca)
            {
                rc = System.Convert.ToInt32(ModInstallBLICLR.EReturnValueFromPrompt.YESSkip2);
            }
            else
            {
                rc = System.Convert.ToInt32(ModInstallBLICLR.EReturnValueFromPrompt.NOTCALLED);
            }
            // Set to null so the next media request builds a new window, because a closed window
            // cannot be shown again.
            MediaChangePage = null;

            return rc;
        }
        void ModInstall_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

        }
        void OnBlockingShutdownRequired(bool shutdown)
        {
        }
        void OnMediRemovalRequired()
        {
            String blocker = String.Format("Remove the media from the drive.");
        }
        int OnMediaRequired(object sender, ModInstallBLICLR.MediaRequiredEventArgs args)
        {
            // Dispatcher.Invoke runs ShowDiscInsertScreen on the window's thread and waits for it
            // to return. The boxed int result is converted back and handed to the installer.
            int ret = System.Convert.ToInt32(
                this.Dispatcher.Invoke(
                    DispatcherPriority.Send,
                    new ShowDiscInsertScreenDelegate(ShowDiscInsertScreen),
                    args));
            //Use return from handler
            return ret;
        }
        int OnWarning(object sender, ModInstallBLICLR.WarningEventArgs args)
        {
            // Same waiting dispatch as OnMediaRequired. ShowWarningScreen always yields 0.
            int ret = System.Convert.ToInt32(
                this.Dispatcher.Invoke(
                DispatcherPriority.Send,
                new ShowWarningScreenDelegate(ShowWarningScreen),
                args));
            return ret;
        }
        int OnError(object sender, ModInstallBLICLR.ErrorEventArgs args)
        {
            // ShowErrorScreen always yields 0, so the installer only learns that the error was
            // shown.
            int ret = System.Convert.ToInt32(
                // Use Syncronize dispath for launch the error message box in a SilentInstall mode
                this.Dispatcher.Invoke(
                DispatcherPriority.Send,
                new ShowErrorScreenDelegate(ShowErrorScreen),
                args));

            return ret;
        }
        void OnProgressChanged(object sender, ModInstallBLICLR.ProgressChangedEventArgs args)
        {
            //IDS_PROGRESS_PERCENT
            CurrentProgress = args.Progress;
            // IDS_PROGRESS_PERCENT is used as a format pattern, and the progress value fills its
            // {0} slot. Example: progress 42 places 42 into that text.
            String txt = acc.ReadResourceValue(ResouceXMLFile, "IDS_PROGRESS_PERCENT");
            string digitstring = String.Format(txt, args.Progress);
            Percent = digitstring;
        }
        void OnSoftwareListReady()
        {
            ModInstallBLICLR.SoftwareList2 packages = ModInstall.SoftwareList;
        }
        /// <summary>
        /// Handles each installer step. Only the two inbox CD steps can return a non-zero answer,
        /// and every other step returns 0. In factory mode the reboot and finish steps show nothing
        /// and only set App.ErrorCode, which becomes the exit code.
        /// </summary>
        int OnStatusChanged(object sender, ModInstallBLICLR.StatusChangedEventArgs args)
        {
            int rc = 0;
            // Finishing
            if (args.Step == ModInstallBLICLR.EStep.EStep_Reboot)  // 4
            {
                // ShowRebootScreen returns void, so the result of Invoke is not needed here.
                if (!App.EnableFactoryMode)
                    this.Dispatcher.Invoke(DispatcherPriority.Send, new ShowRebootScreenDelegate(ShowRebootScreen), args);
                else
                    App.ErrorCode = (Int32)ErrorCode.REBOOT;
            }
            //Begin all the modules
            else if (args.Step == ModInstallBLICLR.EStep.EStep_Copy)//0
            {
                // When the result is ERROR, the previous status text stays as it was.
                if (args.Result != ModInstallBLICLR.EResult.ERROR)
                {
                    String text1 = acc.ReadResourceValue(ResouceXMLFile, "IDS_COPYING");
                    CurrentStatus = text1;
                }
            }
            //FINISH!!!!
            else if (args.Step == ModInstallBLICLR.EStep.EStep_Finished)//2
            {
                // Finished and USBFinished differ only in which finish page is shown. In factory
                // mode both set RECOVERABLE_DATA_RESTORE, the same code FinishWindow_UFD's button
                // sets.
                if (!App.EnableFactoryMode)
                    this.Dispatcher.Invoke(DispatcherPriority.Send, new ShowEndScreenDelegate(ShowEndScreen), args);
                else
                    App.ErrorCode = (Int32)ErrorCode.RECOVERABLE_DATA_RESTORE;
            }
            else if (args.Step == ModInstallBLICLR.EStep.EStep_USBFinished)//3
            {
                if (!App.EnableFactoryMode)
                    this.Dispatcher.Invoke(DispatcherPriority.Send, new ShowEndScreenDelegate(ShowEndScreenUFD), args);
                else
                    App.ErrorCode = (Int32)ErrorCode.RECOVERABLE_DATA_RESTORE;
            }
            else if (args.Step == ModInstallBLICLR.EStep.EStep_Install)//1
            {
                if (args.Result != ModInstallBLICLR.EResult.ERROR) //If ok
                {
                    //IDS_PROGRESS_TEXT
                    //DefaultText = "Applying to: {0}"
                    String text = acc.ReadResourceValue(ResouceXMLFile, "IDS_PROGRESS_TEXT");
                    // args.Name fills the {0} slot of IDS_PROGRESS_TEXT, naming the module
                    // currently being applied.
                    string text1 = string.Format(text, args.Name);
                    CurrentStatus = text1;
                }
            }
            else if (args.Step == ModInstallBLICLR.EStep.EStep_InboxCDInstall)
            {
                // These prompts apply only when the inbox CD switch was given. Otherwise the step
                // is answered with 0 and nothing is shown.
                if (App.EnableInboxCD)
                {
                    rc = System.Convert.ToInt32(
                this.Dispatcher.Invoke(
                DispatcherPriority.Send,
                new ShowInstallAfterOOBEScreenDelegate(ShowInstallAfterOOBEScreen),
                args));
                }
            }
            else if (args.Step == ModInstallBLICLR.EStep.EStep_InboxCDwWarningInstall)
            {
                if (App.EnableInboxCD)
                {
                    rc = System.Convert.ToInt32(
                    this.Dispatcher.Invoke(
                    DispatcherPriority.Send,
                    new ShowInstallAfterOOBEWarningScreenDelegate(ShowInstallAfterOOBEWarningScreen),
                    args));
                }
            }
            else if (args.Step == ModInstallBLICLR.EStep.EStep_CloseApplication)
            {
                // BeginInvoke queues the close without waiting, so this handler returns 0 to the
                // installer before the window closes.
                this.Dispatcher.BeginInvoke(
                DispatcherPriority.Send,
                new CloseApplicationDelegate(CloseApplication),
                args);
                rc = 0;
            }
            return rc;
        }
        #region IDisposable Members
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// A repeated call with isDisposing true returns early. Removal builds new delegates that
        /// compare equal to the ones added in Window_Loaded, so those subscriptions are removed.
        /// Requires ModInstall to have been created when isDisposing is true.
        /// </summary>
        protected virtual void Dispose(bool isDisposing)
        {
            // Behavior:
            // Calling Dispose multiple times is not an error.
            if (true == _isDisposed)
            {
                if (true == isDisposing)
                    return;
            }
            if (true == isDisposing)
            {
                isDisposing = true;
                ModInstall.PropertyChanged -= new PropertyChangedEventHandler(ModInstall_PropertyChanged);
                ModInstall.MediaRequiredEvent -= new CModuleInstall.MediaRequiredEventHandler(OnMediaRequired);
                ModInstall.WarningEvent -= new CModuleInstall.WarningEventHandler(OnWarning);
                ModInstall.ErrorEvent -= new CModuleInstall.ErrorEventHandler(OnError);
                ModInstall.ProgressChangedEvent -= new CModuleInstall.ProgressChangedEventHandler(OnProgressChanged);
                ModInstall.StatusChangedEvent -= new CModuleInstall.StatusChangedEventHandler(OnStatusChanged);
            }
            _isDisposed = true;
        }
        #endregion
        private bool _isDisposed = false;

        private int _CurrentProgress = 0;

        public enum EInstallProcessPhase : int
        {
            EIPP_AuditUser = 0,
            EIPP_AfterOOBE = 1,
            EIPP_SingleApp = 2,
            EIPP_AuditFactory = 3,
        }

        /// <summary>
        /// ShowErrorScreen compares these values with ErrorEventArgs.Error3 when Error1 is the
        /// install-module error.
        /// </summary>
        public enum COMMON_ERROR_TYPE : int
        {
            CET_GENERIC = 1,
            CET_DISC_READ = 2,
            CET_MOD_INST = 3,
            CET_RECOVERABLE_MOD_INST = 4,
            CET_DISC_MOD_READ = 5,
        }
        private LocalizationManager acc;

        /// <summary>
        /// Delegate types for Dispatcher.Invoke. Those returning int carry the user's answer back
        /// to the installer, and the void ones only wait until the screen closes.
        /// </summary>
        private delegate void ShowRebootScreenDelegate(object arg);
        private delegate int ShowWarningScreenDelegate(object arg);
        private delegate int ShowErrorScreenDelegate(object arg);
        private delegate void ShowEndScreenDelegate(object arg);
        private delegate int ShowDiscInsertScreenDelegate(object arg);

        private delegate int ShowInstallAfterOOBEScreenDelegate(object arg);
        private delegate int ShowInstallAfterOOBEWarningScreenDelegate(object arg);
        private delegate int CloseApplicationDelegate(object arg);

        public Window1()
        {
            InitializeComponent();
        }

        private double WindowHeight;
        private bool bContentRendered;

        /// <summary>
        /// Returns at once when App is shutting down a second copy, so acc stays null in that case.
        /// Otherwise it loads the startup content, sets the title and resets the percent text to 0.
        /// It then takes the captions from the inbox CD or startup file and fits the window to the
        /// work area.
        /// </summary>
        private void Window_Initialized(object sender, EventArgs e)
        {
            if (App.IsClosing == true)
            {
                return;
            }
            acc = new LocalizationManager();

            XmlDataProvider StartupContentProvider = (XmlDataProvider)FindResource("StartupContent");
            // The window binds startup_content.xml in every mode. In inbox CD mode only the
            // caption and instruction texts come from the inbox file.
            StartupContentProvider.Source = new System.Uri(acc.langPath + "\\startup_content.xml", UriKind.Absolute);
            string appName = acc.ReadResourceValue("startup_content.xml", "ApplicationName");
            Title = appName;

            String percenttext = acc.ReadResourceValue(ResouceXMLFile, "IDS_PROGRESS_PERCENT");
            string digitstring = String.Format(percenttext, 0);
            Percent = digitstring;

            if (App.EnableInboxCD)
            {
                MainCaptionText = acc.ReadResourceValue2(InboxResouceXMLFile, "IDS_MAIN_CAPTION");
                MainInstructionText = acc.ReadResourceValue2(InboxResouceXMLFile, "IDS_MAIN_CONTENTS");
            }
            else
            {
                MainCaptionText = acc.ReadResourceValue2(ResouceXMLFile, "IDS_MAIN_CAPTION");
                MainInstructionText = acc.ReadResourceValue2(ResouceXMLFile, "IDS_MAIN_CONTENTS");
            }

            double ActualWidth = System.Windows.SystemParameters.WorkArea.Width;
            double ActualHeight = System.Windows.SystemParameters.WorkArea.Height;

            // Example: with a 1280x720 work area and a 1000x800 window, the height becomes 720 and
            // the scroll viewer 695. The width stays unchanged, and both scroll bars are shown.
            if (ActualHeight < this.Height || ActualWidth < this.Width)
            {
                scrollDPI.HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;
                scrollDPI.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;

                if (ActualHeight < this.Height)
                {
                    this.Height = ActualHeight;
                    scrollDPI.Height = this.Height - 25;
                    scrollDPI.Margin = new Thickness(0, 0, 0, 0);
                }
                if (ActualWidth < this.Width)
                {
                    // Manual placement lets Left and Top of 0 take effect, so the full-width
                    // window starts at the work area's left edge.
                    WindowStartupLocation = WindowStartupLocation.Manual;
                    this.Left = 0;
                    this.Top = 0;

                    this.Width = ActualWidth;
                    scrollDPI.Width = this.Width - 5;
                    scrollDPI.Margin = new Thickness(0, 0, 0, 0);
                }
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The same handle is used for the shutdown block reason and for looking up the theme
            // colors.
            IntPtr h = new System.Windows.Interop.WindowInteropHelper(this).Handle;

            // Don't reinstall
            if (ModInstall == null)
            {
                // Inbox CD mode uses the AfterOOBE phase and registers a shutdown block reason on
                // this window. The /d switch uses the same phase only to remove the scheduler
                // registration, then shuts down. Factory and normal modes use AuditFactory and
                // AuditUser.
                if (App.EnableInboxCD)
                {
                    // ShutdownBlockReasonCreate attaches the text Windows displays while this
                    // window holds up shutdown. App.Application_SessionEnding is what actually
                    // cancels the session end in this mode.
                    ShutdownBlockReasonCreate(h, acc.ReadResourceValue(InboxResouceXMLFile, "IDS_PLUGIN_SHUTDOWN_BLOCK_REASON"));
                    ModInstall = new CModuleInstall(ModInstallBLICLR.EInstallProcessPhase.EInstallProcessPhase_AfterOOBE);
                }
                else
                {
                    //If do to install at to do another thing
                    if (App.RemoveInboxCDTaskScheduler)
                    {
                        //Delete InboxCD scheduler
                        ModInstall = new CModuleInstall(ModInstallBLICLR.EInstallProcessPhase.EInstallProcessPhase_AfterOOBE);
                        ModInstall.RemoveRegistrationFromTaskScheduler();
                        System.Windows.Application.Current.Shutdown();
                        // Returns before any handlers are attached, so no installer events reach
                        // this window in this mode.
                        return;
                    }
                    else if (App.EnableFactoryMode)//Factory mode (init+patch)
                    {
                        // The exit code starts as INI_FILE_ERROR and stays that way unless a later
                        // step replaces it. The factory and normal paths both preset it.
                        App.ErrorCode = (Int32)ErrorCode.INI_FILE_ERROR;
                        ModInstall = new CModuleInstall(ModInstallBLICLR.EInstallProcessPhase.EInstallProcessPhase_AuditFactory);
                    }
                    else// normal mode (user-install)
                    {
                        App.ErrorCode = (Int32)ErrorCode.INI_FILE_ERROR;
                        ModInstall = new CModuleInstall(ModInstallBLICLR.EInstallProcessPhase.EInstallProcessPhase_AuditUser);
                    }
                }
            }

            /* Hook into the property changed event on the software
             * so we can update our info
             */
            ModInstall.PropertyChanged += new PropertyChangedEventHandler(ModInstall_PropertyChanged);
            // Handlers are attached before Init and Run, so events raised during those calls are
            // handled.
            ModInstall.MediaRequiredEvent += new CModuleInstall.MediaRequiredEventHandler(OnMediaRequired);
            ModInstall.WarningEvent += new CModuleInstall.WarningEventHandler(OnWarning);
            ModInstall.ErrorEvent += new CModuleInstall.ErrorEventHandler(OnError);
            ModInstall.ProgressChangedEvent += new CModuleInstall.ProgressChangedEventHandler(OnProgressChanged);
            ModInstall.StatusChangedEvent += new CModuleInstall.StatusChangedEventHandler(OnStatusChanged);

            // Run is called from the Loaded handler. The theme colors below are applied only after
            // it returns.
            if (App.EnableInboxCD)
                RunInboxCD(ModInstall);// this will all occur on-load
            else
                RunModuleInstall(ModInstall); // this will all occur on-load
            VisualStyle vs = new VisualStyle();
            vs.Initialize();
            uint iColor = 0;
            vs.GetMainInstructionColor(h, ref iColor);
            // Same byte order as FinishWindow_UFD: the lowest byte becomes red, then green, then
            // blue, with alpha fixed at 255.
            byte[] bColor = BitConverter.GetBytes(iColor);
            this.MainInstruction.Color = System.Windows.Media.Color.FromArgb(255, bColor[0], bColor[1], bColor[2]);
            vs.GetFooterFillColor(h, ref iColor);
            bColor = BitConverter.GetBytes(iColor);
            this.FooterColor.Color = System.Windows.Media.Color.FromArgb(255, bColor[0], bColor[1], bColor[2]);
        }

        //After OOBE/InboxCD - Get the customer label form registy
        private bool GetCutomerLabel(ref string CustomerLabel)
        {
            // Reads the values InboxCD1 to InboxCD31 from a fixed HKLM key in order, adding each
            // one followed by a newline. Example: InboxCD1 "A", InboxCD2 "B" and no InboxCD3 give
            // "A\nB\n" and return true. Returns false, leaving CustomerLabel unchanged, when the
            // key cannot be opened or InboxCD1 is missing.
            string _customerLabel = "";
            string _regVal;
            RegistryKey registry_key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Sony Corporation\HDDRecovery", false);
            if (registry_key == null)
            {
                return false;
            }
            for (int i = 1; i < 32; i++)
            {
                string regValueName = string.Format("InboxCD{0:d}", i);
                // "null" is the default returned for a missing value and serves as the end marker.
                // A stored value that is literally "null" also ends the scan.
                _regVal = (string)registry_key.GetValue(regValueName, "null");
                if (_regVal == "null")
                {
                    break;
                }
                _customerLabel += _regVal + '\n';
                _regVal = "";
            }
            registry_key.Close();
            if (_customerLabel == string.Empty)
            {
                return false;
            }
            CustomerLabel = _customerLabel;
            return true;
        }
        #region imports
        [DllImport("user32.dll")]
        public static extern bool ShutdownBlockReasonCreate(IntPtr hWnd, [MarshalAs(UnmanagedType.LPWStr)] string pwszReason);
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern int SetProcessShutdownParameters(int dwLevel, int dwFlags);
        [DllImport("kernel32.dll", SetLastError = true)]
        public static extern int GetProcessShutdownParameters(ref int lpdwLevel, ref int lpdwFlags);
        #endregion

        private int RunInboxCD(CModuleInstall moduleinstall)
        {
            // Init and Run are called in that order. Their return values are not used, and 0 is
            // always returned.
            moduleinstall.Init();
            moduleinstall.Run();
            return 0;
        }
        private int RunModuleInstall(CModuleInstall moduleinstall)
        {
            int rc = 0;
            rc = moduleinstall.Init();
            rc = moduleinstall.Run();
            // Returns the result of Run to the caller.
            return rc;
        }
        private void ucComboRestore_ContentRendered(object sender, EventArgs e)
        {
            // Lets the SizeChanged handler ignore the sizing passes that happen before the content
            // is rendered.
            this.bContentRendered = true;
        }

        private void ucComboRestore_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            /// An initial sizing event will occur before the content is rendered.
            /// We don't want to use that because it will suppress scaling, etc.
            /// We want to look at the size event that occurs after the content is rendered because this will
            /// have a properly initialized window element to size as per the dpi issues.

            if (bContentRendered && this.WindowHeight == 0)
            {
                // Takes PreviousSize, the height before this resize, and fixes MinHeight and
                // MaxHeight to it. WindowHeight of 0 marks that nothing has been captured yet, so
                // this happens only once.
                this.WindowHeight = e.PreviousSize.Height;
                this.MaxHeight = this.WindowHeight;
                this.MinHeight = this.WindowHeight;
            }

        }
    }
}
