/*
 * Shows a closing window whose text comes from an XML content file in the language folder given by
 * LocalizationManager. It picks the inbox CD file or the startup file from App.EnableInboxCD, and
 * the window title comes from that file's ApplicationName entry. During initialization it shrinks
 * the window to the screen work area, adding scrollbars when needed, then fills the
 * MainInstruction and FooterColor brushes with colors from VisualStyle. The button stores
 * ErrorCode.RECOVERABLE_DATA_RESTORE in App.ErrorCode and closes, and the first size change after
 * rendering fixes the window height.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.ComponentModel;

namespace ModuleInstallPL
{
    /// <summary>
    /// FinishWindow.xaml の相互作用ロジック
    /// </summary>
    public partial class FinishWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised by NotifyPropertyChanged when FooterColor or MainInstruction is given a new
        /// brush, so bindings to those properties read them again.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Created in Window_Initialized, where it supplies the language folder path and reads
        /// named values from the content files.
        /// </summary>
        private LocalizationManager acc;

        private void NotifyPropertyChanged(String propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Starts as a default brush; Window_Initialized changes its Color in place instead of
        /// assigning a new brush, so this setter and its notification are not used there.
        /// </summary>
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
        private void Window_Initialized(object sender, EventArgs e)
        {
            acc = new LocalizationManager();

            // Changing the Source of the StartupContent provider declared in the XAML makes it
            // load the chosen absolute file.
            XmlDataProvider dataSrc = (XmlDataProvider)this.FindResource("StartupContent");
            string applicationName = "";
            // The same file name feeds both the provider and the ApplicationName lookup, so title
            // and content come from one file.
            if (App.EnableInboxCD == true)
            {
                dataSrc.Source = new Uri(@acc.langPath + @"\" + @"inboxcd_content.xml", UriKind.Absolute);
                applicationName = acc.ReadResourceValue("inboxcd_content.xml", "ApplicationName");
            }
            else
            {
                dataSrc.Source = new Uri(@acc.langPath + @"\" + @"startup_content.xml", UriKind.Absolute);
                applicationName = acc.ReadResourceValue("startup_content.xml", "ApplicationName");
            }

            this.Title = applicationName;

            double SystemDPIWidth = 0;
            double SystemDPIHeight = 0;

            // get monitor size
            System.Windows.Rect workingArea = System.Windows.SystemParameters.WorkArea;
            SystemDPIWidth = workingArea.Width;
            SystemDPIHeight = SystemParameters.WorkArea.Height;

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
                    // With the width cut to the work area width, placing the window at 0,0 keeps
                    // all of it inside the work area.
                    this.Left = 0;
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

        public FinishWindow()
        {
            InitializeComponent();
        }

        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // Stores the result in App.ErrorCode before closing, for code that reads it afterward.
            App.ErrorCode = (Int32)ErrorCode.RECOVERABLE_DATA_RESTORE;
            this.Close();
        }

        private void ucComboRestore_Loaded(object sender, RoutedEventArgs e)
        {
        }


        /// <summary>
        /// Set by ContentRendered; until then ucComboRestore_SizeChanged ignores every size change.
        /// </summary>
        private bool bContentRendered = false;

        private void ucComboRestore_ContentRendered(object sender, EventArgs e)
        {
            bContentRendered = true;
        }

        /// <summary>
        /// 0 means the height is not yet locked; once it is set, later size changes do nothing.
        /// </summary>
        private double WindowHeight = 0;

        private void ucComboRestore_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (bContentRendered && WindowHeight == 0)
            {
                // Takes the new height, and setting MaxHeight and MinHeight to the same value
                // stops any later vertical resizing.
                WindowHeight = e.NewSize.Height;

                this.MaxHeight = WindowHeight;
                this.MinHeight = WindowHeight;
            }
        }
    }
}
