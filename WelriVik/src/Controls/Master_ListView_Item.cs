using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using WelriVik.Screens;
using Xamarin.Forms;

namespace WelriVik
{
    /// <summary>
    /// Base of every list row that Master_ListView_Item_Frame draws: up to three icons, HTML text,
    /// an optional progress bar and a navigation arrow. Every change is raised through
    /// PropertyChanged, so a row already on screen follows its item.
    /// </summary>
    public class Master_ListView_Item : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private string _primaryText;
        private string _iconSource1;
        private string _iconSource2;
        private string _iconSource3;
        private string _nextImageSource;
        private bool _hasNavigation = true;
        private bool _hasProgressBar;
        private Color _backGroundColor = Color.Transparent;
        private Color _textColor;
        private Color _gridBackGroundColor = Color.Transparent;
        private Color _seperatorColour;
        private int _fontSize = 18;
        private int _iconHeightRequest = 40;
        private int _iconWidthRequest = 40;
        private bool _isVisable = true;
        private bool _isEnabled = true;
        private bool _isProgressEnabled;
        private int _progress;
        private int _endRange;
        private double _progressPercentage;
        private ProgessBarInlineTransferStatus _status;
        private Color _progressBarColour = Color.Transparent;

        /// <summary>
        /// isStartMenu rows sit on the dark background of the menus (light text); the others on
        /// the light background of the data-file lists (dark text).
        /// </summary>
        public Master_ListView_Item(bool isStartMenu)
        {
            var style = isStartMenu ? App.CompanyColour.LightOnDark : App.CompanyColour.DarkOnLight;
            _textColor = style.Text;
            _seperatorColour = style.TextSubtle;
            _nextImageSource = isStartMenu ? "Forward.png" : "Forward_Black.png";
        }

        public string Primary_Text { get => _primaryText; set { _primaryText = value; OnPropertyChanged(); } }
        public string IconSource_1 { get => _iconSource1; set { _iconSource1 = value; OnPropertyChanged(); } }
        public string IconSource_2 { get => _iconSource2; set { _iconSource2 = value; OnPropertyChanged(); } }
        public string IconSource_3 { get => _iconSource3; set { _iconSource3 = value; OnPropertyChanged(); } }
        public string NextImageSource { get => _nextImageSource; set { _nextImageSource = value; OnPropertyChanged(); } }

        /// <summary>
        /// What a tap on the row opens (or a marker type the page tests for).
        /// </summary>
        public Type TargetType { get; set; }

        public bool HasNavigation { get => _hasNavigation; set { _hasNavigation = value; OnPropertyChanged(); } }
        public bool HasProgressBar { get => _hasProgressBar; set { _hasProgressBar = value; OnPropertyChanged(); } }
        public Color BackGroundColor { get => _backGroundColor; set { _backGroundColor = value; OnPropertyChanged(); } }
        public Color TextColor { get => _textColor; set { _textColor = value; OnPropertyChanged(); } }
        public Color GridBackGroundColor { get => _gridBackGroundColor; set { _gridBackGroundColor = value; OnPropertyChanged(); } }
        public Color SeperatorColour { get => _seperatorColour; set { _seperatorColour = value; OnPropertyChanged(); } }
        public int FontSize { get => _fontSize; set { _fontSize = value; OnPropertyChanged(); } }
        public int IconHeightRequest { get => _iconHeightRequest; set { _iconHeightRequest = value; OnPropertyChanged(); } }
        public int IconWidthRequest { get => _iconWidthRequest; set { _iconWidthRequest = value; OnPropertyChanged(); } }
        public bool IsVisable { get => _isVisable; set { _isVisable = value; OnPropertyChanged(); } }
        public bool IsEnabled { get => _isEnabled; set { _isEnabled = value; OnPropertyChanged(); } }
        public bool IsProgressEnabled { get => _isProgressEnabled; set { _isProgressEnabled = value; OnPropertyChanged(); } }

        /// <summary>
        /// Steps done out of EndRange; each change moves Progress_Percentage.
        /// </summary>
        public int Progress
        {
            get => _progress;
            set { _progress = value; OnPropertyChanged(); UpdatePercentage(); }
        }

        public int EndRange
        {
            get => _endRange;
            set { _endRange = value; OnPropertyChanged(); UpdatePercentage(); }
        }

        /// <summary>
        /// The bar's fill, 0 to 1. Follows Progress / EndRange, and can also be set outright (1 when
        /// a transfer ends).
        /// </summary>
        public double Progress_Percentage
        {
            get => _progressPercentage;
            set { _progressPercentage = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// The transfer state of the row; it colours the bar (none while inactive).
        /// </summary>
        public ProgessBarInlineTransferStatus Status
        {
            get => _status;
            set
            {
                _status = value;
                OnPropertyChanged();
                switch (value)
                {
                    case ProgessBarInlineTransferStatus.Active:
                        ProgressBarColour = App.CompanyColour.DarkOnLight.TextVivid;
                        break;
                    case ProgessBarInlineTransferStatus.Success:
                        ProgressBarColour = Color.Green;
                        break;
                    case ProgessBarInlineTransferStatus.Failure:
                        ProgressBarColour = Color.Red;
                        break;
                    default:
                        ProgressBarColour = Color.Transparent;
                        break;
                }
            }
        }

        public Color ProgressBarColour { get => _progressBarColour; set { _progressBarColour = value; OnPropertyChanged(); } }

        /// <summary>
        /// The list that shows this row.
        /// </summary>
        public ListView MyListView { get; set; }

        private void UpdatePercentage()
        {
            Progress_Percentage = _endRange > 0 ? Math.Min(1.0, (double)_progress / _endRange) : 0;
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public class Master_listview_Item_Collection : ObservableCollection<Master_ListView_Item>
    {
    }
}
