/*
 * Defines a list row for a file, shown without navigation, whose primary text tracks its filename,
 * and an observable collection of these rows.
 */
using System.Collections.ObjectModel;
using WelriVik.Screens;

namespace WelriVik
{
    public class FileItem : Master_ListView_Item
    {
        private string _filename = null;

        public FileItem(bool lightOnDark = false, string iconSource = ""):base(lightOnDark)
        {
            this.HasNavigation = false;
            // An empty icon source leaves the base item's icon as it is.
            if(iconSource != "")
            {
                this.IconSource_1 = iconSource;
            }
        }

        public string Filename
        {
            get => _filename;
            set
            {
                _filename = value;
                // Keeps the displayed text in step with the stored filename.
                Primary_Text = _filename;
            }
        }
        public FileTypeEnum FileType { get; set; }
    }

    public class FileItemCollection : ObservableCollection<FileItem>
    {
        public FileItemCollection() { }
    }
}
