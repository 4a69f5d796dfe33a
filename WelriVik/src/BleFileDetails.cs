/*
 * Holds one list entry for a file: a title and detail combined into its Primary_Text, plus the
 * file's bytes, drive, save-button image, default name and saved flag.
 */
using Xamarin.Forms;

namespace WelriVik
{
    public class BleFileDetails : Master_ListView_Item
    {
        public BleFileDetails() : base(false)
        {
            HasNavigation = false;
        }

        private string _title;
        public string Title
        {
            get { return _title; }
            set
            {
                _title = value;
                // Rebuilds Primary_Text from the new title and the current Detail; a null Detail
                // concatenates as empty text.
                Primary_Text = "<html><body>" + _title + "<br/>" + Detail + "</body></html>";
            }
        }

        private string _detail;
        public string Detail
        {
            get { return _detail; }
            set
            {
                _detail = value;
                // Rebuilds Primary_Text without the html wrapper that Title adds, so its format
                // depends on which property was set last.
                Primary_Text = _title + "<br/>" + Detail;
            }
        }

        public byte[] PLCBytes { get; set; }

        internal DriveDetails Drive { get; set; }

        public ImageSource SaveButtonImage { get; set; }

        public string DefaultFileName { get; set; }

        public bool IsSaved { get; set; }

    }
}
