using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace ModInstallBLICLR
{
    /// <summary>
    /// Installs the modules that ModuleInstall.ini lists for a phase, on a thread of its own, and
    /// reports each step through its events. A handler's return value is the user's answer.
    /// </summary>
    public class CModuleInstall : INotifyPropertyChanged
    {
        public const string INI_FILE_NAME = "ModuleInstall.ini";
        /// <summary>
        /// The Task Scheduler task that starts the Inbox CD install after OOBE.
        /// </summary>
        public const string INBOXCD_TASK_NAME = "ModuleInstallInboxCD";

        const int RETURN_MISSING_FI_SECTION = 89;
        const int RETURN_MISSING_RI_SECTION = 90;
        const int RETURN_NOCREATEINIFILE = 501;
        const int RETURN_ERRCPYMODS = 502;
        const int RETURN_ERRCPYMODSFRMDSC = 503;
        const int RETURN_ERRINSTALLMOD = 505;

        const int CET_GENERIC = 1;
        const int CET_DISC_READ = 2;
        const int CET_MOD_INST = 3;
        const int CET_DISC_MOD_READ = 5;

        /// <summary>
        /// The Windows installer's code for a success that needs a restart.
        /// </summary>
        const int ERROR_SUCCESS_REBOOT_REQUIRED = 3010;

        public delegate int MediaRequiredEventHandler(object sender, MediaRequiredEventArgs args);
        public delegate int WarningEventHandler(object sender, WarningEventArgs args);
        public delegate int ErrorEventHandler(object sender, ErrorEventArgs args);
        public delegate int StatusChangedEventHandler(object sender, StatusChangedEventArgs args);
        public delegate void ProgressChangedEventHandler(object sender, ProgressChangedEventArgs args);

        public event PropertyChangedEventHandler PropertyChanged;
        public event MediaRequiredEventHandler MediaRequiredEvent;
        public event WarningEventHandler WarningEvent;
        public event ErrorEventHandler ErrorEvent;
        public event ProgressChangedEventHandler ProgressChangedEvent;
        public event StatusChangedEventHandler StatusChangedEvent;

        private EInstallProcessPhase phase;
        private int initResult = 0;
        private string mediaRoot = "";
        private bool mediaIsUFD = false;

        public CModuleInstall(EInstallProcessPhase phase)
        {
            this.phase = phase;
            SoftwareList = new SoftwareList2();
        }

        public SoftwareList2 SoftwareList { get; private set; }

        /// <summary>
        /// Reads the phase's modules and the media settings. Returns 0, or the code that Run then
        /// reports through ErrorEvent.
        /// </summary>
        public int Init()
        {
            string iniFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, INI_FILE_NAME);
            if (!File.Exists(iniFile))
            {
                return initResult = RETURN_NOCREATEINIFILE;
            }
            Dictionary<string, Dictionary<string, string>> ini = ReadIniFile(iniFile);

            Dictionary<string, string> section;
            if (phase == EInstallProcessPhase.EInstallProcessPhase_AfterOOBE)
            {
                if (!ini.TryGetValue("RI", out section))
                {
                    return initResult = RETURN_MISSING_RI_SECTION;
                }
            }
            else if (!ini.TryGetValue("FI", out section))
            {
                return initResult = RETURN_MISSING_FI_SECTION;
            }

            Dictionary<string, string> media;
            if (ini.TryGetValue("Media", out media))
            {
                mediaRoot = media.ContainsKey("Root") ? media["Root"] : "";
                mediaIsUFD = media.ContainsKey("UFD") && media["UFD"] == "1";
            }

            // Module keys count from 1 and end at the first missing number.
            SoftwareList = new SoftwareList2();
            string line;
            for (int i = 1; section.TryGetValue("Module" + i, out line); i++)
            {
                SoftwareList.Add(new SoftwareModule(line));
            }
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs("SoftwareList"));
            }
            return initResult = 0;
        }

        /// <summary>
        /// Starts the install on a background thread and returns at once.
        /// </summary>
        public int Run()
        {
            Thread thread = new Thread(InstallModules);
            thread.IsBackground = true;
            thread.Start();
            return 0;
        }

        /// <summary>
        /// Deletes the Inbox CD task, so that it no longer starts the install.
        /// </summary>
        public void RemoveRegistrationFromTaskScheduler()
        {
            ProcessStartInfo info = new ProcessStartInfo("schtasks", "/Delete /TN " + INBOXCD_TASK_NAME + " /F");
            info.UseShellExecute = false;
            using (Process process = Process.Start(info))
            {
                process.WaitForExit();
            }
        }

        private void InstallModules()
        {
            if (initResult != 0)
            {
                OnError(initResult, 0, CET_GENERIC, "");
            }
            else
            {
                bool rebootRequired = false;
                for (int i = 0; i < SoftwareList.Count; i++)
                {
                    rebootRequired |= InstallModule(SoftwareList[i]);
                    if (ProgressChangedEvent != null)
                    {
                        ProgressChangedEvent(this, new ProgressChangedEventArgs((i + 1) * 100 / SoftwareList.Count));
                    }
                }

                if (rebootRequired)
                {
                    OnStatusChanged(EStep.EStep_Reboot, "");
                }
                else if (mediaIsUFD)
                {
                    OnStatusChanged(EStep.EStep_USBFinished, "");
                }
                else
                {
                    OnStatusChanged(EStep.EStep_Finished, "");
                }
            }
            OnStatusChanged(EStep.EStep_CloseApplication, "");
        }

        /// <summary>
        /// Installs one module, or skips it. Returns true where its installer asks for a restart.
        /// </summary>
        private bool InstallModule(SoftwareModule module)
        {
            if (phase == EInstallProcessPhase.EInstallProcessPhase_AfterOOBE)
            {
                int answer = OnStatusChanged(EStep.EStep_InboxCDInstall, module.Name);
                if (answer == (int)EReturnValueFromPrompt.YESSkip2)
                {
                    return false;
                }
                if (answer != (int)EReturnValueFromPrompt.YESInstall1)
                {
                    OnStatusChanged(EStep.EStep_InboxCDwWarningInstall, module.Name);
                    return false;
                }
            }

            OnStatusChanged(EStep.EStep_Copy, module.Name);
            string folder = FindModuleFolder(module);
            if (folder == null)
            {
                return false;
            }

            bool fromDisc = module.DiscName.Length > 0;
            string workFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            try
            {
                try
                {
                    CopyFolder(folder, workFolder);
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    OnError(fromDisc ? RETURN_ERRCPYMODSFRMDSC : RETURN_ERRCPYMODS, e.HResult & 0xFFFF,
                        fromDisc ? CET_DISC_READ : CET_DISC_MOD_READ, module.Name);
                    return false;
                }

                OnStatusChanged(EStep.EStep_Install, module.Name);
                int exitCode;
                try
                {
                    exitCode = RunCommand(module.Command, workFolder);
                }
                catch (Win32Exception e)
                {
                    exitCode = e.NativeErrorCode;
                }
                if (exitCode != 0 && exitCode != ERROR_SUCCESS_REBOOT_REQUIRED)
                {
                    OnError(RETURN_ERRINSTALLMOD, exitCode, CET_MOD_INST, module.Name);
                }
                return exitCode == ERROR_SUCCESS_REBOOT_REQUIRED;
            }
            finally
            {
                if (Directory.Exists(workFolder))
                {
                    Directory.Delete(workFolder, true);
                }
            }
        }

        /// <summary>
        /// Returns the folder that holds the module, asking for its disc where it is not in, or
        /// null where the module is to be skipped.
        /// </summary>
        private string FindModuleFolder(SoftwareModule module)
        {
            if (module.DiscName.Length == 0)
            {
                string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, module.Folder);
                if (Directory.Exists(folder))
                {
                    return folder;
                }
                OnWarning(EWarningType.RECOVERY_PARTITION_MODULE_WARNING);
                return null;
            }

            string discFolder = Path.Combine(mediaRoot, module.Folder);
            while (!Directory.Exists(discFolder))
            {
                // A media root that is there holds another disc.
                if (Directory.Exists(mediaRoot))
                {
                    OnWarning(EWarningType.DISC_MODULE_WARNING);
                }
                int answer = (int)EReturnValueFromPrompt.NOTCALLED;
                if (MediaRequiredEvent != null)
                {
                    ETypeDialogMessage message = mediaIsUFD
                        ? ETypeDialogMessage.ETypeDialogMessage_INSERT_RECOVERY_UFD
                        : ETypeDialogMessage.ETypeDialogMessage_MEDIA_CHANGE;
                    answer = MediaRequiredEvent(this, new MediaRequiredEventArgs(module.DiscName, module.DiscIndex,
                        (int)ETypeDialog.ETypeDialog_OkCancel, (int)message));
                }
                if (answer != (int)EReturnValueFromPrompt.YESInstall1)
                {
                    return null;
                }
            }
            return discFolder;
        }

        private static void CopyFolder(string source, string target)
        {
            Directory.CreateDirectory(target);
            foreach (string file in Directory.GetFiles(source))
            {
                File.Copy(file, Path.Combine(target, Path.GetFileName(file)));
            }
            foreach (string folder in Directory.GetDirectories(source))
            {
                CopyFolder(folder, Path.Combine(target, Path.GetFileName(folder)));
            }
        }

        /// <summary>
        /// Runs the command in the folder and returns its exit code. The first word is the program,
        /// looked for in the folder first; the rest are its arguments.
        /// </summary>
        private static int RunCommand(string command, string folder)
        {
            string[] words = command.Split(new char[] { ' ' }, 2);
            string program = Path.Combine(folder, words[0]);
            ProcessStartInfo info = new ProcessStartInfo(File.Exists(program) ? program : words[0]);
            info.Arguments = words.Length > 1 ? words[1] : "";
            info.WorkingDirectory = folder;
            info.UseShellExecute = false;
            using (Process process = Process.Start(info))
            {
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        /// <summary>
        /// Reads the sections of an ini file into their keys and values. A line that starts with ;
        /// is a comment.
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> ReadIniFile(string path)
        {
            Dictionary<string, Dictionary<string, string>> ini = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
            Dictionary<string, string> section = null;
            foreach (string rawLine in File.ReadAllLines(path))
            {
                string line = rawLine.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    section = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    ini[line.Substring(1, line.Length - 2).Trim()] = section;
                }
                else if (section != null && !line.StartsWith(";") && line.Contains("="))
                {
                    int equals = line.IndexOf('=');
                    section[line.Substring(0, equals).Trim()] = line.Substring(equals + 1).Trim();
                }
            }
            return ini;
        }

        private int OnStatusChanged(EStep step, string name)
        {
            if (StatusChangedEvent == null)
            {
                return (int)EReturnValueFromPrompt.NOTCALLED;
            }
            return StatusChangedEvent(this, new StatusChangedEventArgs(step, EResult.SUCCESS, name));
        }

        private void OnWarning(EWarningType type)
        {
            if (WarningEvent != null)
            {
                WarningEvent(this, new WarningEventArgs(type));
            }
        }

        private void OnError(int error1, int error2, int error3, string moduleName)
        {
            if (ErrorEvent != null)
            {
                ErrorEvent(this, new ErrorEventArgs(error1, error2, error3, moduleName));
            }
        }
    }
}
