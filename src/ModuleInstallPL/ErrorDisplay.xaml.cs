/*
 * Shows an error dialog, and the caller must set args before the window loads. On Loaded it points
 * the StartupContent XML provider at the localized startup_content.xml. It then builds the title,
 * caption and body from resource strings, the module name and the two error codes. It shrinks the
 * window and shows scroll bars when the window is larger than the desktop work area, and copies
 * two theme colors from VisualStyle into the FooterColor and MainInstruction brushes. After the
 * first frame renders, the first size change locks the window height, and an F4 system key after
 * an Alt press is marked handled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Input;
using ModInstallBLICLR;

namespace ModuleInstallPL
{
    /// <summary>
    /// Interaction logic for ErrorDisplay.xaml
    /// エラーディスプレイクラス
    /// </summary>
    public partial class ErrorDisplay : Window ,System.ComponentModel.INotifyPropertyChanged 
    {
        /// <summary>
        /// 引数
        /// </summary>
        public ModInstallBLICLR.ErrorEventArgs args = null;
        /// <summary>
        /// ローカライズリソース情報
        /// </summary>
        private LocalizationManager acc = null;
        /// <summary>
        /// リソースからとってくるファイル名
        /// </summary>
        public String ResouceXMLFile = "startup_content.xml";
        /// <summary>
        /// プロパティ変更通知用イベントハンドラー
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// フッターカラー
        /// </summary>
        public System.Windows.Media.SolidColorBrush FooterColor
        {
            get { return _footerColoer; }
            set
            {
                // Assigning a new brush raises FooterColor so bindings fetch it again. Loaded
                // instead changes Color on the existing brush, which reaches the elements that use
                // it through the brush's own change notification.
                _footerColoer = value;
                NotifyPropertyChanged("FooterColor");
            }
        }
        /// <summary>
        /// メインインストラクションカラー
        /// </summary>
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
        /// フッターカラー
        /// </summary>
        private System.Windows.Media.SolidColorBrush _footerColoer = new System.Windows.Media.SolidColorBrush();
        /// <summary>
        /// メインインストラクションカラー
        /// </summary>
        private System.Windows.Media.SolidColorBrush _mainInstruction = new System.Windows.Media.SolidColorBrush();

        public ErrorDisplay()
        {
            InitializeComponent();
        }
        /// <summary>
        /// エラーディスプレイ画面ロード処理
        /// </summary>
        private void ucErrorDisplay_Loaded(object sender, RoutedEventArgs e)
        {
            //ローカライズリソースを読み込む
            acc = new LocalizationManager();

            XmlDataProvider provider = (XmlDataProvider)this.FindResource("StartupContent");
            // An absolute URI under acc.langPath makes every XAML binding against the
            // StartupContent resource read the startup_content.xml for the current language.
            provider.Source = new Uri(acc.langPath + "\\startup_content.xml", UriKind.Absolute);

            //アプリケーション名
            String w_ApplicationName = acc.ReadResourceValue("startup_content.xml", "ApplicationName");

            //エラー画面にもアプケーション名を
            this.Title = w_ApplicationName;

            //キャプションテキストにエラーメッセージを
            this.ErrorCaption.Text = acc.ReadResourceValue(ResouceXMLFile, "IDS_ERR_COMM_GENERIC_CAPTION");

            //コンテンツテキストにエラーメッセージを
            String w_ErrorStr = "";
            String w_ErrorStr2 = "";
            {
                // args must be set before Loaded, or this dereference throws. An empty ModuleName
                // gives only the generic text, and any other name comes first, followed by a blank
                // line.
                if ("" == args.ModuleName)
                {
                    w_ErrorStr2 = acc.ReadResourceValue(ResouceXMLFile, "IDS_ERR_COMM_GENERIC");

                }
                else
                {
                    String w_ErrorStr3 = String.Format("{0}\n\n", args.ModuleName);
                   w_ErrorStr2= w_ErrorStr3 + acc.ReadResourceValue(ResouceXMLFile, "IDS_ERR_COMM_GENERIC");
                }
            }
            // Example: with ModuleName "X", Error1 5, Error2 7 and an IDS_ERROR_NUM of "Error
            // {0}", the body becomes "X\n\n<generic>\n\nError 5:7".
            w_ErrorStr2 += "\n\n";
            // A zero Error1 skips the number template entirely, so a nonzero Error2 alone is
            // appended as ":7" directly after the blank line.
            if (args.Error1 != 0)
            {
                {
                    w_ErrorStr += acc.ReadResourceValue(ResouceXMLFile, "IDS_ERROR_NUM");
                    w_ErrorStr2 += String.Format(w_ErrorStr, args.Error1);
                }
            }
            if (args.Error2 != 0)
            {
                w_ErrorStr2 += String.Format(":{0}", args.Error2);
            }
            this.ErrorContents.Text = w_ErrorStr2;

            //ディスプレイ設定を取得
              Rect w_DesktopWorkingArea = SystemParameters.WorkArea;
              double w_WorkingAreaWidth  = w_DesktopWorkingArea.Width;
              double w_WorkingAreaHeight = SystemParameters.WorkArea.Height;
              // Example: with a work area 700 high and a window 800 high, both scroll bars are
              // shown, the window becomes 700 high and the scroll viewer 675. The width is left
              // alone unless it also overflows.
              if (w_WorkingAreaHeight < this.Height || w_WorkingAreaWidth < this.Width)
              {
                  this.scrollDPI.HorizontalScrollBarVisibility = ScrollBarVisibility.Visible;
                  this.scrollDPI.VerticalScrollBarVisibility = ScrollBarVisibility.Visible;
              if (w_WorkingAreaHeight < this.Height)
              {
                  this.Height = w_WorkingAreaHeight;
                  this.scrollDPI.Height = this.Height - 25.0;
                  this.scrollDPI.Margin = new Thickness(0, 0, 0, 0);
              }
              if (w_WorkingAreaWidth < this.Width)
              {
                  // Manual placement is needed for the Left and Top values below to take effect,
                  // pinning the narrowed window to the work area's top-left corner.
                  this.WindowStartupLocation = WindowStartupLocation.Manual;
                  this.Left = 0;
                  this.Top = 0;

                  this.Width = w_WorkingAreaWidth;
                  this.scrollDPI.Width = this.Width - 5.0;
                  //横幅を縮める
                  this.scrollDPI.Margin = new Thickness(0, 0, 0, 0);
              }
              }

            VisualStyle w_obj = new VisualStyle();
            w_obj.Initialize();

            //元のハンドル
            IntPtr w_hwnd = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            //32bitで表現されるカラー値は[上位8bit](=0x00) + [下位24bit] = ABGR形式
            uint w_MainInstructionCoor = 0;
            // The window handle is real here because Loaded runs after the window's native handle
            // has been created.
            w_obj.GetMainInstructionColor(w_hwnd, ref w_MainInstructionCoor);
            
            //ブラシに設定する場合はRGB、ARGBの順に設定する必要があるので、変換の必要がある
            System.Byte[] w_MainInsRGB = BitConverter.GetBytes(w_MainInstructionCoor);
            
            // On a little-endian machine byte 0 is the lowest byte, which holds red in this ABGR
            // value. For example, 0x00332211 gives R=0x11, G=0x22, B=0x33, with alpha forced to
            // opaque.
            this.MainInstruction.Color = System.Windows.Media.Color.FromArgb(0xff, w_MainInsRGB[0], w_MainInsRGB[1], w_MainInsRGB[2]);

            uint w_FooterFillCoor = 0;
            w_obj.GetFooterFillColor(w_hwnd, ref w_FooterFillCoor);
            
            //ブラシに設定する場合はRGB、ARGBの順に設定する必要があるので、変換の必要がある
            System.Byte[] w_FootRGB = BitConverter.GetBytes(w_FooterFillCoor);

            this.FooterColor.Color = System.Windows.Media.Color.FromArgb(0xff, w_FootRGB[0], w_FootRGB[1], w_FootRGB[2]);

        }
        /// <summary>
        /// 画面が閉じられるときに発生するイベントメソッド
        /// </summary>
        private void ucErrorDisplay_Closed(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        /// <summary>
        /// プロパティ変更通知
        /// </summary>
        private void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        /// <summary>
        /// フレームの表示が終わった直後に発生するイベントメソッド
        /// </summary>
        private bool bContentRendered = false;
        private void ucErrorDisplay_ContentRendered(object sender, EventArgs e)
        {
            // SizeChanged reads this flag, so sizing that happens during the initial layout is
            // ignored.
            bContentRendered = true;
        }

        /// <summary>
        /// 画面の縦幅が変化した際に発生するイベントメソッド
        /// </summary>
        private double WindowHeight = 0;
        private void ucErrorDisplay_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // This runs once: after the first post-render resize, WindowHeight is nonzero. Setting
            // MinHeight and MaxHeight to the height before that resize stops the user from
            // resizing vertically.
            if (bContentRendered && WindowHeight == 0)
            {
                this.WindowHeight = e.PreviousSize.Height;

                // 高さの設定
                this.MaxHeight = WindowHeight;
                this.MinHeight = WindowHeight;
            }
        }

        /// <summary>
        /// 画面が閉じられるときに発生するイベントメソッド
        /// </summary>
        private void ucErrorDisplay_Closed(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Set by the first Alt press this window sees; only the key handler below reads or writes
        /// it.
        /// </summary>
        bool AltDown = false;
        /// <summary>
        /// キーが押下された時の処理
        /// </summary>
        private void ucErrorDisplay_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (Key.LeftAlt == e.SystemKey || Key.RightAlt == e.SystemKey)
            {
                AltDown = true;
            }
            else
            {
                // Marking Alt+F4 handled in the preview stage keeps the key from reaching the
                // window's close handling.
                if ( Key.F4 == e.SystemKey && AltDown)
                {
                    e.Handled = true;
                }
            }

        }
    }
}
