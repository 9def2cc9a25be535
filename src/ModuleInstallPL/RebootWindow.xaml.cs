/*
 * Shows a restart prompt that counts down from 10 seconds, then stores ErrorCode.REBOOT in
 * App.ErrorCode and closes, the same result as pressing its button. On Loaded it points the
 * StartupContent provider at startup_content.xml in the language folder, sets the title, starts a
 * one-second DispatcherTimer and builds the first countdown text. It also fits the window to the
 * screen work area and takes the MainInstruction and FooterColor colors from VisualStyle. Each
 * tick rebuilds CountDown from localized strings. The timer is created in ucRebootWindow_Loaded,
 * so button1_Click relies on Loaded having run.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;
using ModInstallBLICLR;
using System.ComponentModel;
using System.Windows.Media;
using System.Drawing;


namespace ModuleInstallPL
{
    /// <summary>
    /// RebootWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class RebootWindow : Window, INotifyPropertyChanged 
    {
        // Timer setting
        private DispatcherTimer timer;
        /// <summary>
        /// Seconds left; Loaded resets it to 10 and each tick lowers it by one, closing the window
        /// at 0.
        /// </summary>
        private int countdown = 10;

        /// <summary>
        /// Loaded and every tick read the restart strings from this file, while the title and
        /// provider source are fixed to startup_content.xml.
        /// </summary>
        public string ResouceXMLFile = "startup_content.xml";

        private LocalizationManager acc;
        public event PropertyChangedEventHandler PropertyChanged;

        private string _countDown;
        /// <summary>
        /// Holds the whole message, the contents line plus the countdown line; the setter raises
        /// PropertyChanged so a binding shows each update.
        /// </summary>
        public string CountDown
        {
            set
            {
                _countDown = value;
                NotifyPropertyChanged("CountDown");
            }
            get { return _countDown; }
        }

        private SolidColorBrush _footerColoer = new SolidColorBrush();
        public SolidColorBrush FooterColor
        {
            set
            {
                _footerColoer = value;
                NotifyPropertyChanged("FooterColor");
            }
            get { return _footerColoer; }
        }

        private SolidColorBrush _mainInstruction = new SolidColorBrush();
        public SolidColorBrush MainInstruction
        {
            set
            {
                _mainInstruction = value;
                NotifyPropertyChanged("MainInstruction");
            }
            get { return _mainInstruction; }
        }

        public RebootWindow()
        {
            InitializeComponent();
        }
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            App.ErrorCode = (Int32)ErrorCode.REBOOT;
            // The timer is stopped before closing so no tick runs against the closed window.
            timer.Stop();
            this.Close();
        }

        /// <summary>
        /// RebootWindow initial function
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param> does not have use

        private void ucRebootWindow_Loaded(object sender, RoutedEventArgs e)
        {
            acc = new LocalizationManager();
            XmlDataProvider dataSrc = (XmlDataProvider)this.FindResource("StartupContent");
            dataSrc.Source = new Uri(@acc.langPath + @"\" + @"startup_content.xml", UriKind.Absolute);
            string str = acc.ReadResourceValue("startup_content.xml", "ApplicationName");
            this.Title = str;

            // Initial data for timer
            countdown = 10;  // 10s
            timer = new DispatcherTimer();
            timer.Tick += new EventHandler(dispatcherTimer_Tick);
            // One-second interval; DispatcherTimer ticks run on the UI thread, so the tick handler
            // may set window properties directly.
            timer.Interval = new TimeSpan(0, 0, 0, 1, 0);
            timer.Start();

            string tmpStr = acc.ReadResourceValue(ResouceXMLFile, "IDS_RESTART_CONTENTS");
            tmpStr += "\n";
            string addRest = acc.ReadResourceValue(ResouceXMLFile, "IDS_RESTART_COUNTDOWN_N");

            // IDS_RESTART_COUNTDOWN_N is used as a format string with countdown as its argument,
            // so the first text shows 10 before any tick.
            tmpStr += String.Format(addRest, countdown);
            this.CountDown = tmpStr;

            // DPI Window Resize
            double SystemDPIWidth = SystemParameters.WorkArea.Width;
            double SystemDPIHeight = SystemParameters.WorkArea.Height;

            // For example, with a 700-unit work area and an 800-unit window, Height becomes 700
            // and scrollDPI becomes 675.
            if ((SystemDPIHeight < this.Height) || (SystemDPIWidth < this.Width))
            {
                this.scrollDPI.HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;
                this.scrollDPI.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;

                if (SystemDPIHeight < this.Height)
                {
                    this.Height = SystemDPIHeight;
                    this.scrollDPI.Height = this.Height - 25;
                    this.scrollDPI.Margin = new Thickness(0, 0, 0, 0);
                }

                if (SystemDPIWidth < this.Width)
                {
                    // Setting start location
                    this.WindowStartupLocation = WindowStartupLocation.Manual;
                    this.Left = 0;
                    // With the width cut to the work area width, placing the window at 0,0 keeps
                    // all of it inside the work area.
                    this.Top = 0;
                    this.Width = SystemDPIWidth;
                    this.scrollDPI.Width = this.Width - 5;
                    this.scrollDPI.Margin = new Thickness(0, 0, 0, 0);
                }
            }

            // Get Color
            VisualStyle _style = new VisualStyle();
            IntPtr _handle;
            UInt32 _color;
            _style.Initialize();
            _handle = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            _color = 0;
            // _color is passed by ref and starts at 0, so if the call leaves it unchanged the
            // color is black.
            _style.GetMainInstructionColor(_handle, ref _color);

            // The lowest three bytes become red, green and blue with full alpha: on a
            // little-endian machine 0x00AABBCC gives red CC, green BB, blue AA.
            byte[] bytes = BitConverter.GetBytes(_color);
            this.MainInstruction.Color = System.Windows.Media.Color.FromArgb(255, bytes[0], bytes[1], bytes[2]);
            
            // _color still holds the main-instruction value here, so if this call leaves it
            // unchanged the footer gets that same color.
            _style.GetFooterFillColor(_handle, ref _color);
            bytes = BitConverter.GetBytes(_color);
            this.FooterColor.Color = System.Windows.Media.Color.FromArgb(255, bytes[0], bytes[1], bytes[2]);
        }

        /// <summary>
        /// Timer's tick handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param> does not have use

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            string tmpStr = "";
            string tmpStr1 = "";

            // Starting from 10, ticks show 9 down to 2 with the N string and 1 with
            // IDS_RESTART_COUNTDOWN_1, and at 0 the window closes, so it closes on the tenth tick,
            // about ten seconds after Loaded.
            countdown--;

            // The contents line is read on every tick, including the closing one where it is not
            // shown.
            tmpStr1 = acc.ReadResourceValue(ResouceXMLFile, "IDS_RESTART_CONTENTS");
            tmpStr1 += "\n";

            if (countdown <= 0)
            {
                // Same result as pressing the button, and the timer is stopped first so no further
                // tick follows.
                App.ErrorCode = (Int32)ErrorCode.REBOOT;
                timer.Stop();
                this.Close();
            }

            // When count down 1 sec
            else if (countdown <= 1)
            {
                tmpStr1 += acc.ReadResourceValue(ResouceXMLFile, "IDS_RESTART_COUNTDOWN_1");
                this.CountDown = tmpStr1;
            }
            else
            {
                tmpStr = acc.ReadResourceValue(ResouceXMLFile, "IDS_RESTART_COUNTDOWN_N");

                tmpStr1 += String.Format(tmpStr, countdown);
                this.CountDown = tmpStr1;
            }
        }
        
        private void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Set by ContentRendered; until then ucRebootWindow_SizeChanged ignores every size change.
        /// </summary>
        private bool bContentRendered = false;

        private void ucRebootWindow_ContentRendered(object sender, EventArgs e)
        {
            bContentRendered = true;
        }

        /// <summary>
        /// 0 means the height is not yet locked; once it is set, later size changes do nothing.
        /// </summary>
        private double WindowHeight = 0;

        private void ucRebootWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (bContentRendered && WindowHeight == 0)
            {
                // Stores the height from before this change and uses it as both limits, so later
                // vertical resizing is blocked.
                WindowHeight = e.PreviousSize.Height;

                this.MaxHeight = WindowHeight;
                this.MinHeight = WindowHeight;
            }
        }
    }
}
