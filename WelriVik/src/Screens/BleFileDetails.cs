/*
 * List row for one file: holds its raw bytes, drive, default name and save state, and rebuilds the
 * inherited Primary_Text whenever Title or Detail changes.
 */
using Xamarin.Forms;

using NLog;

namespace WelriVik.Screens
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
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                // Wraps the title and the current Detail in an html body; Detail may still be null
                // here.
                Primary_Text = "<html><body>" + _title + "<br/>" + Detail + "</body></html>";
            }
        }

        private string _detail;
        public string Detail
        {
            get
            {
                return _detail;
            }
            set
            {
                _detail = value;
                // Builds the text without the html wrapper, so whichever of Title or Detail was
                // set last decides its form.
                Primary_Text = _title + "<br/>" + Detail;
            }
        }

        public byte[] PLCBytes
        {
            get;
            set;
        }

        internal DriveDetails Drive
        {
            get;
            set;
        }

        public ImageSource SaveButtonImage { get; set; }

        public string DefaultFileName { get; set; }

        public bool IsSaved { get; set; }
    }
}
