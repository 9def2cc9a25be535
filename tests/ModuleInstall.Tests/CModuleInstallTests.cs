using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using ModInstallBLICLR;
using Xunit;

namespace ModuleInstall.Tests
{
    /// <summary>
    /// Drives CModuleInstall as Window1 does. The configuration goes into the test's base folder,
    /// so the engine's tests stay in this one class, whose tests xunit never runs in parallel.
    /// </summary>
    public class CModuleInstallTests : IDisposable
    {
        private readonly string work = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
        private readonly string iniFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, CModuleInstall.INI_FILE_NAME);
        private readonly List<string> events = new List<string>();

        public CModuleInstallTests()
        {
            Directory.CreateDirectory(work);
        }

        public void Dispose()
        {
            Directory.Delete(work, true);
            File.Delete(iniFile);
        }

        /// <summary>
        /// Writes a module whose install.sh adds its name to the log and exits with the code.
        /// </summary>
        private string Module(string folder, string name, int exitCode = 0)
        {
            string path = Path.Combine(work, folder);
            Directory.CreateDirectory(path);
            File.WriteAllText(Path.Combine(path, "install.sh"), "echo " + name + " >> " + work + "/log\nexit " + exitCode + "\n");
            return path;
        }

        private string Log()
        {
            string log = Path.Combine(work, "log");
            return File.Exists(log) ? File.ReadAllText(log) : "";
        }

        /// <summary>
        /// Writes the configuration (none where it is null), then runs Init and Run and records the
        /// events until EStep_CloseApplication. Returns Init's code.
        /// </summary>
        private int Install(EInstallProcessPhase phase, string ini,
            Func<StatusChangedEventArgs, int> answerStatus = null, Func<MediaRequiredEventArgs, int> answerMedia = null)
        {
            File.Delete(iniFile);
            if (ini != null)
            {
                File.WriteAllText(iniFile, ini);
            }
            events.Clear();
            ManualResetEventSlim closed = new ManualResetEventSlim();
            CModuleInstall install = new CModuleInstall(phase);
            install.StatusChangedEvent += (sender, args) =>
            {
                events.Add(args.Step + ":" + args.Name);
                if (args.Step == EStep.EStep_CloseApplication)
                {
                    closed.Set();
                }
                return answerStatus == null ? 0 : answerStatus(args);
            };
            install.ProgressChangedEvent += (sender, args) => events.Add("Progress:" + args.Progress);
            install.WarningEvent += (sender, args) =>
            {
                events.Add("Warning:" + args.Type);
                return 0;
            };
            install.ErrorEvent += (sender, args) =>
            {
                events.Add("Error:" + args.Error1 + "," + args.Error2 + "," + args.Error3 + "," + args.ModuleName);
                return 0;
            };
            install.MediaRequiredEvent += (sender, args) =>
            {
                events.Add("Media:" + args.Name + "," + args.Index + "," + (ETypeDialog)args.DialogType + "," + (ETypeDialogMessage)args.MessageType);
                return answerMedia(args);
            };

            int rc = install.Init();
            Assert.Equal(0, install.Run());
            Assert.True(closed.Wait(TimeSpan.FromSeconds(60)));
            return rc;
        }

        [Fact]
        public void UserInstallRunsEachModuleInOrder()
        {
            string ini = "[FI]\nModule1=A|" + Module("a", "A") + "|sh install.sh\nModule2=B|" + Module("b", "B") + "|sh install.sh\n";

            Assert.Equal(0, Install(EInstallProcessPhase.EInstallProcessPhase_AuditUser, ini));

            Assert.Equal("A\nB\n", Log());
            Assert.Equal(new[] { "EStep_Copy:A", "EStep_Install:A", "Progress:50", "EStep_Copy:B", "EStep_Install:B", "Progress:100",
                "EStep_Finished:", "EStep_CloseApplication:" }, events);
        }

        [Fact]
        public void InboxCDInstallAsksBeforeEachModule()
        {
            string ini = "[RI]\nModule1=A|" + Module("a", "A") + "|sh install.sh\nModule2=B|" + Module("b", "B")
                + "|sh install.sh\nModule3=C|" + Module("c", "C") + "|sh install.sh\n";
            Dictionary<string, EReturnValueFromPrompt> answers = new Dictionary<string, EReturnValueFromPrompt>
            {
                { "A", EReturnValueFromPrompt.YESInstall1 },
                { "B", EReturnValueFromPrompt.YESSkip2 },
                { "C", EReturnValueFromPrompt.YESLastWaring0 },
            };

            Install(EInstallProcessPhase.EInstallProcessPhase_AfterOOBE, ini,
                args => args.Step == EStep.EStep_InboxCDInstall ? (int)answers[args.Name] : 0);

            Assert.Equal("A\n", Log());
            Assert.Equal(new[] { "EStep_InboxCDInstall:A", "EStep_Copy:A", "EStep_Install:A", "Progress:33",
                "EStep_InboxCDInstall:B", "Progress:66",
                "EStep_InboxCDInstall:C", "EStep_InboxCDwWarningInstall:C", "Progress:100",
                "EStep_Finished:", "EStep_CloseApplication:" }, events);
        }

        [Fact]
        public void DiscModuleAsksForItsDisc()
        {
            Directory.CreateDirectory(Path.Combine(work, "media"));
            string ini = "[FI]\nModule1=D1|d1|sh install.sh|Disc1|1\nModule2=D2|d2|sh install.sh|Disc2|2\n[Media]\nRoot="
                + Path.Combine(work, "media") + "\nUFD=0\n";

            Install(EInstallProcessPhase.EInstallProcessPhase_AuditUser, ini, null, args =>
            {
                if (args.Name == "Disc2")
                {
                    return (int)EReturnValueFromPrompt.YESSkip2;
                }
                Module("media/d1", "D1");
                return (int)EReturnValueFromPrompt.YESInstall1;
            });

            Assert.Equal("D1\n", Log());
            Assert.Equal(new[] { "EStep_Copy:D1", "Warning:DISC_MODULE_WARNING", "Media:Disc1,1,ETypeDialog_OkCancel,ETypeDialogMessage_MEDIA_CHANGE",
                "EStep_Install:D1", "Progress:50",
                "EStep_Copy:D2", "Warning:DISC_MODULE_WARNING", "Media:Disc2,2,ETypeDialog_OkCancel,ETypeDialogMessage_MEDIA_CHANGE", "Progress:100",
                "EStep_Finished:", "EStep_CloseApplication:" }, events);
        }

        [Fact]
        public void RemovesTheInboxCDTask()
        {
            string path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("PATH", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "schtasks") + ":" + path);
            Environment.SetEnvironmentVariable("SCHTASKS_DIR", work);
            string task = Path.Combine(work, CModuleInstall.INBOXCD_TASK_NAME);
            File.WriteAllText(task, "");
            try
            {
                new CModuleInstall(EInstallProcessPhase.EInstallProcessPhase_AfterOOBE).RemoveRegistrationFromTaskScheduler();

                Assert.False(File.Exists(task));
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }
        }

        [Fact]
        public void ConfigurationErrorsInstallNothing()
        {
            string modules = "Module1=A|" + Module("a", "A") + "|sh install.sh\n";

            Assert.Equal(501, Install(EInstallProcessPhase.EInstallProcessPhase_AuditUser, null));
            Assert.Equal(new[] { "Error:501,0,1,", "EStep_CloseApplication:" }, events);
            Assert.Equal(89, Install(EInstallProcessPhase.EInstallProcessPhase_AuditFactory, "[RI]\n" + modules));
            Assert.Equal(new[] { "Error:89,0,1,", "EStep_CloseApplication:" }, events);
            Assert.Equal(90, Install(EInstallProcessPhase.EInstallProcessPhase_AfterOOBE, "[FI]\n" + modules));
            Assert.Equal(new[] { "Error:90,0,1,", "EStep_CloseApplication:" }, events);
            Assert.Equal("", Log());
        }

        [Fact]
        public void FailedModuleIsReportedAndTheNextInstalled()
        {
            string ini = "[FI]\nModule1=A|" + Module("a", "A", 7) + "|sh install.sh\nModule2=B|" + Module("b", "B")
                + "|sh install.sh\nModule3=C|" + Path.Combine(work, "none") + "|sh install.sh\nModule4=D|" + Module("d", "D") + "|no-such-program\n";

            Install(EInstallProcessPhase.EInstallProcessPhase_AuditUser, ini);

            Assert.Equal("A\nB\n", Log());
            Assert.Equal(new[] { "EStep_Copy:A", "EStep_Install:A", "Error:505,7,3,A", "Progress:25",
                "EStep_Copy:B", "EStep_Install:B", "Progress:50",
                "EStep_Copy:C", "Warning:RECOVERY_PARTITION_MODULE_WARNING", "Progress:75",
                "EStep_Copy:D", "EStep_Install:D", "Error:505,2,3,D", "Progress:100",
                "EStep_Finished:", "EStep_CloseApplication:" }, events);
        }

        /// <summary>
        /// The restart code 3010 is not tested: an exit code here has eight bits.
        /// </summary>
        [Fact]
        public void USBFlashDriveAsksForTheDriveAndEndsWithItsOwnStep()
        {
            string ini = "[FI]\nModule1=B|" + Module("b", "B") + "|sh install.sh\nModule2=U|u|sh install.sh|USB|1\n[Media]\nRoot="
                + Path.Combine(work, "no-drive") + "\nUFD=1\n";
            Install(EInstallProcessPhase.EInstallProcessPhase_AuditUser, ini, null, args => (int)EReturnValueFromPrompt.YESSkip2);

            Assert.Equal("B\n", Log());
            Assert.Equal(new[] { "EStep_Copy:B", "EStep_Install:B", "Progress:50",
                "EStep_Copy:U", "Media:USB,1,ETypeDialog_OkCancel,ETypeDialogMessage_INSERT_RECOVERY_UFD", "Progress:100",
                "EStep_USBFinished:", "EStep_CloseApplication:" }, events);
        }
    }
}
