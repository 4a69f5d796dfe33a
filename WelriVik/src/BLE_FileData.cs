/*
 * Holds list entries for files received over BLE, each with display text, compressed file bytes, a
 * default file name and a saved flag. They are gathered in an observable collection, which
 * notifies bound views when entries are added or removed.
 */
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace WelriVik
{
     public class BLE_FileDetails_Collection : ObservableCollection<BLE_FileDetails>
     {
          public BLE_FileDetails_Collection () : base ()
          {

          }
     }


     public class BLE_FileDetails : Master_ListView_Item
     {
          public DataStatusPLC dataStatusPLC;

          public BLE_FileDetails() : base(false)
          {
               HasNavigation = false;
          }

          private string _Title;
          public string Title
          {
               get
               {
                    return _Title;
               }
               set
               {
                    _Title = value;
                    // Each setter rebuilds Primary_Text from both values. This one wraps them in
                    // an HTML body and the Detail setter does not, so whichever was set last
                    // decides the format.
                    Primary_Text = "<html><body>" + _Title + "<br/>" + Detail  + "</body></html>";
               }
          }

          private string _Detail;
          public string Detail
          {
               get
               {
                    return _Detail;
               }
               set
               {
                    _Detail = value;
                    Primary_Text = _Title + "<br/>" + Detail;
               }
          }

          public byte[] CompressedFileBytes
          {
               get; set;
          }

          public ImageSource SaveButtonImage { get; set; }

          public string DefaultFileName { get; set; }

          public bool IsSaved { get; set; }

     }
     

}
