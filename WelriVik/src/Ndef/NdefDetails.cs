/*
 * Holds one NDEF record as a list row: its raw bytes, record type, validity and save state, with
 * Title and Detail combined into the HTML Primary_Text shown by the base list item.
 * NdefDetailsCollection is an observable list of these rows.
 */
using WelriVik.Screens;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace WelriVik.Ndef
{
    public class NdefDetails : Master_ListView_Item
    {
        public NdefDetails() : base(false)
        {
            HasNavigation = false;
        }
        public byte[] rawData;

        public nDefTypeEnum nDefEnumerateType { get; set; }
        public string NdefTypeInfo { get; set; }


        public bool WriteRequired { get; set; }
        public bool isValid { get; set; }


        private string _Title;
        public string Title
        {
            get { return _Title; }
            set
            {
                _Title = value;
                // Both setters rebuild the same markup, so setting either property keeps
                // Primary_Text showing the current title above the current detail.
                Primary_Text = $"<html><body>{_Title}<br/>{Detail}</body></html>";
            }
        }
        private string _Detail;
        public string Detail
        {
            get { return _Detail; }
            set
            {
                _Detail = value;
                Primary_Text = $"<html><body>{_Title}<br/>{Detail}</body></html>";
            }
        }

        public byte[] CompressedFileBytes { get; set; }
        public ImageSource SaveButtonImage { get; set; }
        public string DefaultFileName { get; set; }
        public bool isSaved { get; set; }
        /// <summary>
        /// False only for ClearTag records.
        /// </summary>
        public bool showSaveButton { get { return nDefEnumerateType != nDefTypeEnum.ClearTag; } }
    }

    public class NdefDetailsCollection : ObservableCollection<NdefDetails>
    {

    }
}
