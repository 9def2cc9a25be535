/*
 * Shows a media prompt whose text depends on MessageType and on args, and the caller must set args
 * before the window loads. On Loaded it points the StartupContent XML provider at the localized
 * startup_content.xml and picks a caption and a message from that file. It stores them through
 * InsertMediaCaption and InsertMediaMessage, whose setters notify bound controls. It then fits the
 * window to the desktop work area with scroll bars and copies two theme colors into the
 * FooterColor and MainInstruction brushes. The OK button closes the window with a true dialog
 * result, and after the first frame renders the first size change locks the window height.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

using ModInstallBLICLR;

namespace ModuleInstallPL
{
    /// <summary>
    /// Interaction logic for MediaChangeWindow.xaml
    /// メディアチェンジウィンドウクラス
    /// </summary>
    public partial class MediaChangeWindow : Window, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// 引数
        /// </summary>
        public MediaRequiredEventArgs args = null;
        /// <summary>
        /// ローカライズリソース情報
        /// </summary>
        private LocalizationManager acc = null;
        /// <summary>
        /// リソースからとってくるファイル名
        /// </summary>
        public String ResouceXMLFile = "startup_content.xml";
        /// <summary>
        /// ボタンタイプ
        /// </summary>
        public int ButtonType = Convert.ToInt32(ETypeDialog.ETypeDialog_OkCancel);
        /// <summary>
        /// メッセージタイプ
        /// </summary>
        public int MessageType = Convert.ToInt32(ETypeDialogMessage.ETypeDialogMessage_MEDIA_CHANGE);
        
        /// <summary>
        /// プロパティ変更通知用イベントハンドラー
        /// </summary>
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Stays null until Loaded assigns the caption through the property, so the change is
        /// announced.
        /// </summary>
        private string _InsertMediaCaption;
        /// <summary>
        /// メディア挿入キャプション
        /// </summary>
        public string InsertMediaCaption
        {
            get { return _InsertMediaCaption; }
            set
            {
                _InsertMediaCaption = value;
                // This notification is what refreshes bindings to InsertMediaCaption after Loaded
                // assigns it. Writing the backing field directly would leave them showing the old
                // value.
                NotifyPropertyChanged("InsertMediaCaption");
            }
        }

        private string _InsertMediaMessage;
        /// <summary>
        /// メディア挿入メッセージ
        /// </summary>
        public string InsertMediaMessage
        {
            get { return _InsertMediaMessage; }
            set
            {
                // Same pattern as the caption: only assignment through this setter notifies bound
                // controls.
                _InsertMediaMessage = value;
                NotifyPropertyChanged("InsertMediaMessage");
            }
        }

        /// <summary>
        /// Both brushes start with the default color, and Loaded later changes their Color in place
        /// rather than replacing them.
        /// </summary>
        private System.Windows.Media.SolidColorBrush _footerColoer = new System.Windows.Media.SolidColorBrush();
        /// <summary>
        /// フッターカラー
        /// </summary>
        public System.Windows.Media.SolidColorBrush FooterColor
        {
            get { return _footerColoer; }
            set
            {
                _footerColoer = value;
                NotifyPropertyChanged("FooterColor");
            }
        }

        private System.Windows.Media.SolidColorBrush _mainInstruction = new System.Windows.Media.SolidColorBrush();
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


        public MediaChangeWindow()

        {
            InitializeComponent();
        }

        /// <summary>
        /// メディアチェンジウィンドウ画面ロード処理
        /// </summary>
        private void ucMediaChangeWindow_Loaded(object sender, RoutedEventArgs e)
        {
            acc = new LocalizationManager();
            XmlDataProvider provider = (XmlDataProvider)this.FindResource("StartupContent");
            // An absolute URI under acc.langPath makes XAML bindings against StartupContent read
            // the current language's startup_content.xml.
            provider.Source = new Uri(acc.langPath + "\\startup_content.xml", UriKind.Absolute);
            String w_ApplicationName = acc.ReadResourceValue("startup_content.xml", "ApplicationName");

            //タイトルを設定
            this.Title = w_ApplicationName;

            //表示するメッセージを定義する
            if (MessageType == Convert.ToInt32(ETypeDialogMessage.ETypeDialogMessage_INSERT_RECOVERY_DISK))
            {
                //データ媒体挿入ダイアログ
                this.InsertMediaCaption = acc.ReadResourceValue("startup_content.xml", "IDS_MEDIA_INSERT_CAPTION");
            }
            else if (MessageType == Convert.ToInt32(ETypeDialogMessage.ETypeDialogMessage_INSERT_RECOVERY_UFD))
            {
                //USB接続記憶媒体挿入ダイアログ
                this.InsertMediaCaption = acc.ReadResourceValue("startup_content.xml", "IDS_MEDIA_INSERT_CAPTION_UFD");
            }
            else if (MessageType == Convert.ToInt32(ETypeDialogMessage.ETypeDialogMessage_ERROR_D3))
            {
                //エラー(D3)キャプション
                this.InsertMediaCaption = acc.ReadResourceValue("startup_content.xml", "IDS_ERROR_D3_CAPTION");
            }
            else if (MessageType == Convert.ToInt32(ETypeDialogMessage.ETypeDialogMessage_MEDIA_REMOVE))
            {
                //ディスク取り出しキャプション
                this.InsertMediaCaption = acc.ReadResourceValue("startup_content.xml", "IDS_MEDIA_REMOVE_CAPTION");
            }
            
            else if (MessageType == Convert.ToInt32(ETypeDialogMessage.ETypeDialogMessage_MEDIA_REMOVE_UFD))
            {
                //USB媒体取り出しキャプション
                this.InsertMediaCaption = acc.ReadResourceValue("startup_content.xml", "IDS_MEDIA_REMOVE_CAPTION_UFD");
            }
            else
            {
                //メディア入れ替えキャプション
                this.InsertMediaCaption = acc.ReadResourceValue2("startup_content.xml", "IDS_MEDIA_CHANGE_CAPTION");
            }
            
            //表示するメッセージを定義する
            //データ挿入ダイアログの場合は、ディスクタイプに応じてメッセージを出し分ける
            //ディスク１の表示
            String w_DISC0 = acc.ReadResourceValue(ResouceXMLFile, "IDS_DISC0");
            // DISC0 and DISC0_UFD are outer templates whose {0} receives the disk description
            // built below.
            String w_DISC0_UFD = acc.ReadResourceValue(ResouceXMLFile, "IDS_DISC0_UFD");

            //ディスク2以降の表示
            String w_DISC = String.Empty;
            // Stays empty when the name matches the service case, so an INSERT_RECOVERY_UFD
            // message then gets an empty string for {0}.
            String w_DISC_UFD = String.Empty;
            // args.Name must be non-null. The check is a case-sensitive substring match, so any
            // name containing "Service" or "TDVD" takes this branch.
            if (args.Name.Contains("Service") || args.Name.Contains("TDVD"))
            {
                //サービスディスクの時（1/1を表示する）
                w_DISC = acc.ReadResourceValue(ResouceXMLFile, "IDS_DISC2");
            }
            else
            {
                w_DISC = acc.ReadResourceValue(ResouceXMLFile, "IDS_DISC1");
                w_DISC_UFD = acc.ReadResourceValue(ResouceXMLFile, "IDS_DISC1_UFD");
            }
            // Formatted for every MessageType, even those that never show it. Example: with Index
            // 2 and an IDS_DISC1 of "Disc {0}", this yields "Disc 2".
            String w_str_IDS_DISC = String.Format(w_DISC, args.Index);

            // The two remove types share the same message text and differ only in the caption
            // chosen above.
            if (MessageType == Convert.ToInt32(ETypeDialogMessage.ETypeDialogMessage_ERROR_D3))
            {
                //エラー(D3)メッセージ
                this.InsertMediaMessage = acc.ReadResourceValue("startup_content.xml", "IDS_ERROR_D3");
            }

            else if (MessageType == Convert.ToInt32(ETypeDialogMessage.ETypeDialogMessage_MEDIA_REMOVE))
            {
                //ディスク取り出しメッセージ
                this.InsertMediaMessage = acc.ReadResourceValue("startup_content.xml", "IDS_MEDIA_REMOVE_CONTENTS");

            }
            else if (MessageType == Convert.ToInt32(ETypeDialogMessage.ETypeDialogMessage_MEDIA_REMOVE_UFD))
            {
                //USB媒体取り出しメッセージ
                this.InsertMediaMessage = acc.ReadResourceValue("startup_content.xml", "IDS_MEDIA_REMOVE_CONTENTS");

            }

            else
            {
                // This chain runs for every type not handled above, including the default
                // MEDIA_CHANGE and any other value.
                if (MessageType == Convert.ToInt32(ETypeDialogMessage.ETypeDialogMessage_INSERT_RECOVERY_UFD))
                {
                    //USB接続記憶媒体挿入ダイアログの場合はUSB接続記憶媒体用のメッセージを出す
                    this.InsertMediaMessage = String.Format(w_DISC0_UFD, w_DISC_UFD);
                }
                else if (MessageType == Convert.ToInt32(ETypeDialogMessage.ETypeDialogMessage_INSERT_RECOVERY_DISK))
                {
                    //データ媒体挿入ダイアログの場合
                    this.InsertMediaMessage = acc.ReadResourceValue(ResouceXMLFile, "IDS_INSERT_RECOVERYMEDIA");
                }
                else
                {
                    // Example: with a w_str_IDS_DISC of "Disc 2" and an IDS_DISC0 of "Insert {0}",
                    // the message becomes "Insert Disc 2".
                    this.InsertMediaMessage = String.Format(w_DISC0, w_str_IDS_DISC);
                }
            }

            //ディスプレイ設定を取得
              Rect w_DesktopWorkingArea = SystemParameters.WorkArea;
              double w_WorkingAreaWidth  = w_DesktopWorkingArea.Width;
              double w_WorkingAreaHeight = SystemParameters.WorkArea.Height;
              // Either overflow turns on both scroll bars. Example: a 700-high work area and an
              // 800-high window give a window 700 high and a scroll viewer 675 high.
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
                  // Manual placement is needed for Left and Top to apply, so a window narrowed to
                  // the work-area width starts at the top-left corner.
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
            // The handle is real here because Loaded runs after the native window has been
            // created.
            w_obj.GetMainInstructionColor(w_hwnd, ref w_MainInstructionCoor);

            //ブラシに設定する場合はRGB、ARGBの順に設定する必要があるので、変換の必要がある
            System.Byte[] w_MainInsRGB = BitConverter.GetBytes(w_MainInstructionCoor);

            // On a little-endian machine byte 0 holds red in the ABGR value. For example,
            // 0x00332211 becomes R=0x11, G=0x22, B=0x33, drawn fully opaque.
            this.MainInstruction.Color = System.Windows.Media.Color.FromArgb(0xff, w_MainInsRGB[0], w_MainInsRGB[1], w_MainInsRGB[2]);

            uint w_FooterFillCoor = 0;
            w_obj.GetFooterFillColor(w_hwnd, ref w_FooterFillCoor);

            //ブラシに設定する場合はRGB、ARGBの順に設定する必要があるので、変換の必要がある
            System.Byte[] w_FootRGB = BitConverter.GetBytes(w_FooterFillCoor);

            this.FooterColor.Color = System.Windows.Media.Color.FromArgb(0xff, w_FootRGB[0], w_FootRGB[1], w_FootRGB[2]);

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
        /// OKボタンが押下された時の処理
        /// </summary>
        private void OK_Button_Click(object sender, RoutedEventArgs e)
        {
            //OKボタンで閉じる
            this.DialogResult = true;
            // DialogResult can only be set on a window opened with ShowDialog, and that call then
            // returns true.
            this.Close();
        }

        /// <summary>
        /// Zero means the height has not been locked yet.
        /// </summary>
        private double WindowHeight = 0;
        /// <summary>
        /// フレームの表示が終わった後に発生するイベントメソッド
        /// </summary>
        private bool bContentRendered = false;
        /// <summary>
        /// SizeChanged waits for this flag, so sizing during the initial layout does not lock the
        /// height.
        /// </summary>
        private void ucMediaChangeWindow_ContentRendered(object sender, EventArgs e)
        {
            bContentRendered = true;
        }

        /// <summary>
        /// 画面の縦幅が変化した際に発生するイベントメソッド
        /// </summary>
        private void ucMediaChangeWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // This runs once: it records the height from before the first post-render resize and
            // sets MinHeight and MaxHeight to it, which prevents vertical resizing.
            if (bContentRendered && WindowHeight == 0)
            {
                this.WindowHeight = e.PreviousSize.Height;

                // 高さの設定
                this.MaxHeight = WindowHeight;
                this.MinHeight = WindowHeight;
            }
        }
    }
}
