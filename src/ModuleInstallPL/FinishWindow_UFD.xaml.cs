/*
 * Final page that Window1 shows modally at the EStep_USBFinished step. On initialization it picks
 * the inbox CD or startup content file for its XmlDataProvider and reads the title from that same
 * file. It then shrinks itself to the screen work area with scroll bars when needed, and copies
 * two theme colors into brushes it exposes. Once its content has rendered, the first resize fixes
 * the window height. Its button records the recoverable-data exit code and closes the page.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace ModuleInstallPL
{
    /// <summary>
    /// FinishWindow_UFD.xaml の相互作用ロジック
    /// </summary>
    public partial class FinishWindow_UFD : Window, INotifyPropertyChanged
    {
        public FinishWindow_UFD()
        {
            InitializeComponent();
        }

        // Close window
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            // The exit code is set here because App.OnExit turns App.ErrorCode into the process
            // exit code.
            App.ErrorCode = (Int32)ErrorCode.RECOVERABLE_DATA_RESTORE;
            this.Close();

        }

        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// The brush is created once, and afterwards only its Color changes. The setter and its
        /// change notification therefore run only if a whole new brush is assigned.
        /// </summary>
        private SolidColorBrush _footerColoer = new SolidColorBrush();
        public SolidColorBrush FooterColor
        {
            get { return _footerColoer; }
            set
            {
                _footerColoer = value;
                NotifyPropertyChanged("FooterColor");
            }
        }

        private SolidColorBrush _mainInstruction = new SolidColorBrush();
        public SolidColorBrush MainInstruction
        {
            get { return _mainInstruction; }
            set
            {
                _mainInstruction = value;
                NotifyPropertyChanged("MainInstruction");
            }
        }


        private LocalizationManager acc;

        private void Window_Initialized(object sender, EventArgs e)
        {
            acc = new LocalizationManager();
            XmlDataProvider ObjData = (XmlDataProvider)this.FindResource("StartupContent");

            string strTitle = "";

            if (App.EnableInboxCD)
            {
                // The same file name goes to ReadResourceValue, so the title comes from the
                // content file that the page displays.
                ObjData.Source = new Uri(acc.langPath + Path.DirectorySeparatorChar + "inboxcd_content.xml", UriKind.Absolute);
                strTitle = acc.ReadResourceValue("inboxcd_content.xml", "ApplicationName");
            }
            else
            {
                ObjData.Source = new Uri(acc.langPath + Path.DirectorySeparatorChar + "startup_content.xml", UriKind.Absolute);
                strTitle = acc.ReadResourceValue("startup_content.xml", "ApplicationName");
            }

            this.Title = strTitle;

            double screenWidth, screenHeight;
            Rect workingArea = System.Windows.SystemParameters.WorkArea;
            screenWidth = workingArea.Width;
            screenHeight = System.Windows.SystemParameters.WorkArea.Height;
            // Example: with a 1024x600 work area and an 800x700 window, only the height branch
            // runs. The height becomes 600, the scroll viewer becomes 575, and both scroll bars
            // are shown.
            if (screenHeight < this.Height || screenWidth < this.Width)
            {
                scrollDPI.HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;
                scrollDPI.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;

                if (screenHeight < this.Height)
                {
                    this.Height = screenHeight;
                    this.scrollDPI.Height = this.Height - 25;
                    scrollDPI.Margin = new Thickness(0, 0, 0, 0);
                }
                if (screenWidth < this.Width)
                {
                    // Startup location is switched to Manual so that Left and Top of 0 take effect
                    // and the window starts at the work area's top-left corner.
                    this.WindowStartupLocation = WindowStartupLocation.Manual;
                    this.Left = 0;
                    this.Top = 0;
                    this.Width = screenWidth;
                    this.scrollDPI.Width = this.Width -5;
                    scrollDPI.Margin = new Thickness(0, 0, 0, 0);
                }
            }

            VisualStyle vs = new VisualStyle();
            vs.Initialize();
            IntPtr hWnd = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            uint color = 0;

            // The color value is split with BitConverter. On little-endian machines the lowest
            // byte becomes red, the next green and the next blue, and alpha is forced to 255.
            // Example: 0x00336699 gives R=0x99, G=0x66, B=0x33.
            vs.GetMainInstructionColor(hWnd, ref color);
            byte[] bytes = System.BitConverter.GetBytes(color);
            // Color is set on the existing brush, so anything using that brush sees the change
            // without PropertyChanged being raised.
            MainInstruction.Color = System.Windows.Media.Color.FromArgb(255, bytes[0], bytes[1], bytes[2]);

            vs.GetFooterFillColor(hWnd, ref color);
            bytes = System.BitConverter.GetBytes(color);
            FooterColor.Color = System.Windows.Media.Color.FromArgb(255, bytes[0], bytes[1], bytes[2]);
        }

        private void ucComboRestore_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private bool bContentRendered = false;
        private double WindowHeight = 0;

        private void ucComboRestore_ContentRendered(object sender, EventArgs e)
        {
            // Lets the SizeChanged handler ignore the sizing passes that happen before the content
            // is rendered.
            bContentRendered = true;
        }

        private void ucComboRestore_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // A WindowHeight of 0 means no height has been captured yet. Only the first size
            // change after rendering copies the new height into MinHeight and MaxHeight, which
            // fixes the height for all later resizes.
            if (bContentRendered && WindowHeight == 0)
            {
                WindowHeight = e.NewSize.Height;
                this.MaxHeight = WindowHeight;
                this.MinHeight = WindowHeight;
            }
        }
    }
}
