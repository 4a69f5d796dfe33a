using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Linq;
using System.Collections.Generic;
using System.Security.Cryptography;

using NLog;
using NLog.Targets;
using NLog.Config;

using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Content.PM;
using Android.Database;
using Android.OS;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Nfc;

using Acr.UserDialogs;

using WelriVik.Droid.Helpers;
using WelriVik.Helpers;
using WelriVik.Screens;
using WelriVik.Droid;
using WelriVik.Ndef;

using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xamarin.CommunityToolkit;
using Xamarin.Essentials;

using static WelriVik.Droid.Utility.IntentData;
using Android.Net;
using WelriVik.Model;

[assembly: Dependency(typeof(WelriVik.Droid.nfcHelper))]

namespace WelriVik.Droid
{
    [Activity(Label = "OptiTools", Icon = "@drawable/GooglePlay", Name = "foo.bar.SomeName",
    LaunchMode = Android.Content.PM.LaunchMode.SingleInstance, MainLauncher = false, ConfigurationChanges = Android.Content.PM.ConfigChanges.ScreenSize | Android.Content.PM.ConfigChanges.Orientation)]

    public partial class MainActivity : Xamarin.Forms.Platform.Android.FormsAppCompatActivity
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        
        /// <summary>
        /// Set before base.OnCreate so helpers such as the orientation helper can reach the running
        /// activity; it holds the last created instance and stays null until OnCreate runs.
        /// </summary>
        internal static MainActivity Instance { get; private set; }
        /// <summary>
        /// Null when the device has no NFC manager or adapter; OnResume and OnPause check
        /// NfcManager and NFCSupported before using it.
        /// </summary>
        public NfcAdapter _nfcAdapter;
        private NfcManager NfcManager;
        private const int MESSAGE_SENT = 1;
        /// <summary>
        /// Kept between writes: when the state is not mode_writing, or building a new message
        /// throws, WriteNdefs writes whatever message was last built.
        /// </summary>
        private NdefMessage ndefMessage;
        public const string ViewApeMimeType = "application/vnd.xamarin.nfcxample";



        /// <summary>
        /// Forms.Init must run before the App is constructed further down, and all the platform
        /// Init calls come before any page is loaded.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            Instance = this;
            base.OnCreate(bundle);
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Activity = this;

            UserDialogs.Init(this);
            Forms.Init(this, bundle);
            Plugin.CurrentActivity.CrossCurrentActivity.Current.Init(this, bundle);
            Xamarin.Essentials.Platform.Init(this, bundle);  // Xamarin.Essentials need for Share To Third Party App functions)         

            NfcManager = (NfcManager)Android.App.Application.Context.GetSystemService(Context.NfcService);

            if (NfcManager != null)
                _nfcAdapter = NfcManager.DefaultAdapter;

            this.Window.DecorView.SetBackgroundColor(App.CompanyColour.LightOnDark.BackGround.ToAndroid()); // enable this to set Com background color, not black

            // The icon is cosmetic, so any failure here is ignored and startup continues.
            try
            {
                //removing the app icon in the top left corner
                ActionBar?.SetIcon(null);
            }
            catch { }

            App app = new App();

            //copy old data from old locations into new locations
            try
            {
                // Runs on every launch, before any shared file is handled; failures are ignored so
                // startup is not stopped.
                fileHelper fh = new fileHelper();
                fh.CopyFilesFromOldLocationToNew();
            }
            catch { }

            try
            {
                // Any non-null action is treated as a possible file open; only a null action loads
                // the Forms app here.
                Intent intent = this.Intent;
                string action = intent.Action;
                if (action != null)
                {
                    //this app is opening from a shared file
                    CheckToSeeIfOpenedByFile(action, intent);
                }
                else
                {
                    //normal app loading
                    LoadApplication(app);
                }
            }
            catch
            {
                // Any exception while handling the file, including NotSupportedException for an
                // unknown type, leaves this failure marker instead of crashing startup: name
                // "failed", SaveSucess false, empty bytes.
                OpenedByFile openedByFile = new OpenedByFile();
                openedByFile.FileName = "failed";
                openedByFile.SaveSucess = false;
                openedByFile.FileBytes = new byte[0];
                App.OpenedByFile = openedByFile;
            }

            //resources changed names in Forms 3.3
            TabLayoutResource = Resource.Layout.Tabs;
            ToolbarResource = Resource.Layout.Toolbar;

            // Does nothing until the toolbar view exists, so it is also called after create, after
            // resume and on request.
            ReloadToolbar();

            // Senders pass a bool; false is ignored.
            MessagingCenter.Subscribe<object, bool>(this, "ReloadToolbar", (sender, reload) =>
            {
                if (reload)
                    ReloadToolbar();
            });

            // Register for the Bluetooth Devices Found event
            var FoundBluetoothDevReceiver = new BluetoothDeviceReceiver();
            // Registered against this activity's context in code rather than through the manifest.
            RegisterReceiver(FoundBluetoothDevReceiver, new IntentFilter(BluetoothDevice.ActionFound));

            // Register for the Bluetooth PAIRING REQUEST event
            var BTPairingRequestReceiver = new incomingPairRequestReceiver();
            // The literal is the pairing request action of BluetoothDevice.
            RegisterReceiver(BTPairingRequestReceiver, new IntentFilter(BluetoothDevice.ActionPairingRequest));
            

            // Forms code gets these platform implementations through DependencyService; they exist
            // only once OnCreate reaches this point.
            DependencyService.Register<IReadWritePermission, ReadWriteStoragePermission>();

            DependencyService.Register<IBluetoothPermissions, BluetoothPermissions>();
        }

        /// <summary>
        /// the app is opened by its reference to the file type
        /// </summary>
        /// <exception cref="NotSupportedException"></exception>
        void CheckToSeeIfOpenedByFile(string action, Intent intent)
        {
            // Only a view action with a content URI is handled; any other action or scheme returns
            // without saving a file or loading the app.
            if (string.Compare(action, Intent.ActionView, StringComparison.Ordinal) != 0)
            {
                return;
            }

            String scheme = intent.Scheme;
            ContentResolver resolver = ContentResolver;

            if (string.Compare(scheme, "content", StringComparison.Ordinal) != 0)
            {
                return;
            }

            // A content URI does not carry the file name, so it is read from the provider's
            // display name column; an empty cursor returns.
            ICursor cursor = resolver.Query(intent.Data, null, null, null, null);
            if (!cursor.MoveToFirst()) { return; }

            int nameindex = cursor.GetColumnIndexOrThrow("_display_name");

            // The display name is parsed as a URI and cut to its last segment, so "dir/name" gives
            // "name".
            Android.Net.Uri uri = Android.Net.Uri.Parse(cursor.GetString(nameindex));
            string filename = System.IO.Path.GetFileName(uri.LastPathSegment);

            // Matching is a case-insensitive substring test, not an extension check; a name that
            // matches both groups is handled by this first group.
            if (filename.IndexOf(App.FileTypes.ParameterFile, StringComparison.OrdinalIgnoreCase) >= 0
                || filename.IndexOf(App.FileTypes.PLCCompiledFile, StringComparison.OrdinalIgnoreCase) >= 0
                || filename.IndexOf(App.FileTypes.ScopeFile, StringComparison.OrdinalIgnoreCase) >= 0
                || filename.IndexOf(App.FileTypes.DdfsFile, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                //these file types must be written to the phone and stored prior loading the app
                Stream stream = resolver.OpenInputStream(intent.Data);
                // The input is copied into memory 16384 bytes at a time until Read returns 0, so
                // the whole file is held in memory.
                byte[] buffer = new byte[1024 * 16];

                using (MemoryStream ms = new MemoryStream())
                {
                    int bytesread;
                    while ((bytesread = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        ms.Write(buffer, 0, bytesread);
                    }
                    byte[] bytes = ms.ToArray();

                    fileHelper fh = new fileHelper();

                    // DDFS files use their own writer; the other types in this group go through
                    // writeBytes with its default location.
                    if (filename.IndexOf(App.FileTypes.DdfsFile, StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        bool saved = fh.WriteDdfsFileToPhone(filename, bytes);
                    }
                    else
                    {
                        fh.writeBytes(filename, bytes);
                    }

                    App.OpenedByFile = new OpenedByFile() { FileName = filename, SaveSucess = true, FileBytes = bytes };
                }

                // LoadApplication is never called on this path; the activity finishes once the
                // file is saved and App.OpenedByFile is set.
                Finish();
            }
            else if (filename.IndexOf(App.FileTypes.OptistickUpdateFile, StringComparison.OrdinalIgnoreCase) >= 0
                    || filename.IndexOf(App.FileTypes.ExtraFeatureInstallationFile, StringComparison.OrdinalIgnoreCase) >= 0
                    || filename.IndexOf(App.FileTypes.ExtraFeatureRequestFile, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                //quickly write the file bytes to a temp file then move on
                Stream stream = resolver.OpenInputStream(intent.Data);
                byte[] buffer = new byte[1024 * 16];

                using (MemoryStream ms = new MemoryStream())
                {
                    int bytesread;
                    while ((bytesread = stream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        ms.Write(buffer, 0, bytesread);
                    }
                    byte[] bytes = ms.ToArray();

                    fileHelper fh = new fileHelper();
                    // Update and feature files all go to the firmware download location rather
                    // than the default one.
                    fh.writeBytes(filename, bytes, App.FileTypes.firmwareDownloadLocation);

                    App.OpenedByFile = new OpenedByFile() { FileName = filename, SaveSucess = true, FileBytes = bytes };
                }

                Finish();
            }
            else
            {
                //some other file type, not supported
                throw new NotSupportedException("Cannot open this type of file");
            }
        }

        /// <summary>
        /// Makes the Forms toolbar the support action bar again whenever one of the callers asks
        /// for it.
        /// </summary>
        void ReloadToolbar()
        {
            AndroidX.AppCompat.Widget.Toolbar toolBar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            if (toolBar != null)
            {
                SetSupportActionBar(toolBar);
            }
        }

        protected override void OnPostResume()
        {
            base.OnPostResume();

            ReloadToolbar();
        }

        protected override void OnPostCreate(Bundle savedInstanceState)
        {
            base.OnPostCreate(savedInstanceState);

            ReloadToolbar();
        }

        string GetFilePath(Android.Net.Uri uri)
        {
            return uri.Path;
        }

        /// <summary>
        /// Foreground dispatch only lasts while the activity is resumed, so it is enabled here and
        /// disabled in OnPause.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();

            if (NfcManager == null) { return; }

            if (!App.NfcHelper.NFCSupported()) { return; }

            // Creating Intent Filter
            IntentFilter[] mFilters = new IntentFilter[]
            {
                new IntentFilter(NfcAdapter.ActionNdefDiscovered),
                new IntentFilter(NfcAdapter.ActionTagDiscovered),
                new IntentFilter(NfcAdapter.ActionAdapterStateChanged),
                new IntentFilter(NfcAdapter.ActionTechDiscovered),
            };

            //Enabling the foreground dispatch
            Intent openApp = new Intent(this, GetType()).AddFlags(ActivityFlags.SingleTop);
            // Android 12 and later need an explicit mutability flag, and the intent must stay
            // mutable so the system can add the tag extras. With SingleTop and the SingleInstance
            // launch mode, tags reach OnNewIntent rather than a new activity. Null filters and
            // tech lists dispatch every discovered tag here.
            PendingIntentFlags flags = Build.VERSION.SdkInt >= BuildVersionCodes.S ? PendingIntentFlags.Mutable : 0;
            _nfcAdapter.EnableForegroundDispatch(this, PendingIntent.GetActivity(this, 0, openApp, flags), null, null);
        }

        /// <summary>
        /// Dispatch has to be turned off before the activity leaves the foreground, matching the
        /// enable in OnResume.
        /// </summary>
        protected override void OnPause()
        {
            base.OnPause();

            if (NfcManager == null) { return; }

            if (App.NfcHelper.NFCSupported())
            {
                //Turning off the foreground dispatch
                _nfcAdapter.DisableForegroundDispatch(this);
            }
        }
               

        /// <summary>
        /// Xamarin.Essentials has to see permission results, or its permission requests never
        /// complete.
        /// </summary>
        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults)
        {
            Xamarin.Essentials.Platform.OnRequestPermissionsResult(requestCode, permissions, grantResults);

            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }

        /// <summary>
        /// Builds one message from the five shared static records in the fixed order Config, E, P,
        /// V, PLC. A record not set by this call keeps the value from an earlier write or
        /// CreateNFCDataFiles. Returns false when the tag extra cannot be read or no message
        /// can be built from the records.
        /// </summary>
        private bool WriteNdefs(Intent intent, NdefDetailsCollection localNdefList)
        {
            //read the tag
            Tag tag;
            try
            {
                tag = GetDataFromIntent<Tag>(intent, NfcAdapter.ExtraTag);
            }
            catch { return false; }  // possibaly electro magnectic interference resulted in incomplete data transfer

            //retrieve data
            if (App.NfcHelper.GetNFC_OperatingState() == nfcOperatingState.mode_writing)
            {
                List<NdefRecord> theNfcList = new List<NdefRecord>();
                var processor = new NdefProcessing();

                foreach (var item in localNdefList)
                {
                    // Items that EncodeNdef returns null for are skipped, and types outside the
                    // switch leave the records unchanged.
                    NdefWriteInfo writeInfo = processor.EncodeNdef(item);

                    if (writeInfo != null)
                    {
                        var theRecord = new NdefRecord(NdefRecord.TnfExternalType, writeInfo.MimeBytes, new byte[] { }, writeInfo.RawData);

                        switch (writeInfo.NDefEnumerateType)
                        {
                            case nDefTypeEnum.Configuration:
                                nfcHelper.record_Config = theRecord;
                                break;
                            case nDefTypeEnum.Param_Edrive:
                                nfcHelper.record_E = theRecord;
                                break;
                            case nDefTypeEnum.Param_Pdrive:
                                nfcHelper.record_P = theRecord;
                                break;
                            case nDefTypeEnum.Param_Vdrive:
                                nfcHelper.record_V = theRecord;
                                break;
                            case nDefTypeEnum.PLC_drive:
                                nfcHelper.record_PLC = theRecord;
                                break;
                            default:
                                break;
                        }
                    }
                }

                theNfcList.Add(nfcHelper.record_Config);
                theNfcList.Add(nfcHelper.record_E);
                theNfcList.Add(nfcHelper.record_P);
                theNfcList.Add(nfcHelper.record_V);
                theNfcList.Add(nfcHelper.record_PLC);

                try
                {
                    ndefMessage = new NdefMessage(theNfcList.ToArray());
                }
                // A message that cannot be built is not replaced by an earlier one.
                catch { ndefMessage = null; }
            }

            if (ndefMessage == null) { return false; }

            // Write to the tag
            return TryAndWriteToTag(tag, ndefMessage);
        }

        /// <summary>
        /// If the tag extra cannot be read the target list is left untouched; otherwise it is
        /// cleared, and a tag without NDEF data, or one taken away during the read, leaves it empty.
        /// </summary>
        private void ReadNdefs(Intent intent, NdefDetailsCollection targetNdefList)
        {
            //read the tag
            Tag tag;
            try //incomplete tag detection could happen due to EMI
            {
                tag = GetDataFromIntent<Tag>(intent, NfcAdapter.ExtraTag);
            }
            catch { return; }  // possibaly electro magnectic interference

            //retrieve data
            Android.Nfc.Tech.Ndef ndef = Android.Nfc.Tech.Ndef.Get(tag);
            // Ndef.Get returns null for tags that do not support NDEF, hence the null-conditional
            // calls. A tag taken away during the read gives no message.
            NdefMessage message = null;
            try
            {
                ndef?.Connect();
                message = ndef?.NdefMessage;
            }
            catch { }
            ndef?.Close();

            targetNdefList.Clear();

            NdefRecord[] records = message?.GetRecords();
            if (records == null) { return; }

            foreach (NdefRecord record in records)
            {
                // Only external-type records are decoded; every other record is ignored.
                if (record != null && record.Tnf == NdefRecord.TnfExternalType)
                {
                    byte[] filetype = record.GetTypeInfo();
                    if (filetype != null)
                    {
                        string mimeType = Encoding.ASCII.GetString(filetype);
                        // Type bytes may be NUL-padded, so "abc\0\0" becomes "abc" before
                        // decoding.
                        mimeType = mimeType.Replace("\0", "");

                        var processor = new NdefProcessing();
                        // Records that DecodeNdef does not recognise return null and are left out.
                        NdefDetails theNdefItem = processor.DecodeNdef(mimeType, record.GetPayload(), record.GetPayload().Length);

                        if (theNdefItem != null)
                            targetNdefList.Add(theNdefItem);
                    }
                }
            }
        }

        /// <summary>
        /// Acts by intent action and current operating state; any other combination is ignored and
        /// the state is left unchanged.
        /// </summary>
        protected override void OnNewIntent(Intent intent) //this is where the nfc is being triggered by a new intent being created (initiated)
        {
            if (NfcManager == null) { return; }

            base.OnNewIntent(intent);

            switch (intent.Action)
            {
                case NfcAdapter.ActionNdefDiscovered:
                    {
                        switch (App.NfcHelper.GetNFC_OperatingState())
                        {
                            case nfcOperatingState.mode_Read:
                                {
                                    //read the ndef's from the tag
                                    Vibrate(1000); // let the app know the tag has been read

                                    //read all the Ndef's
                                    ReadNdefs(intent, App.NdefDetailsList);

                                    //vibrate if everything goes ok
                                    Vibrate(250); // signal read is done
                                    // Set after every read attempt, including one that found
                                    // nothing.
                                    App.NfcHelper.SetNFC_OperatingState(nfcOperatingState.mode_Idle);
                                }
                                break;
                            // Both write states write on an NDEF intent. The state becomes
                            // mode_writing first because WriteNdefs only builds a fresh message
                            // in that state.
                            case nfcOperatingState.mode_write_Retry:
                            case nfcOperatingState.mode_write:
                                {
                                    //create the data for the tag
                                    App.NfcHelper.SetNFC_OperatingState(nfcOperatingState.mode_writing);

                                    Vibrate(250);

                                    // Runs off the UI thread, so NFC_StateChanged from the state
                                    // change below is raised on a worker thread.
                                    var result = Task.Run(() =>
                                    {
                                        Task.Delay(250);

                                        //read all the Ndef's
                                        NdefDetailsCollection sourceNdefList = new NdefDetailsCollection();
                                        ReadNdefs(intent, sourceNdefList);

                                        bool WriteSuccess = WriteNdefs(intent, App.NdefDetailsList);

                                        Vibrate(250);// signal write is done

                                        // mode_TagLost covers an unreadable tag extra, no message, a
                                        // tag that cannot be written and a message that does not
                                        // fit.
                                        App.NfcHelper.SetNFC_OperatingState((WriteSuccess) ? nfcOperatingState.mode_Idle : nfcOperatingState.mode_TagLost);
                                    });
                                }
                                break;
                        }
                    }
                    break;
                case NfcAdapter.ActionTagDiscovered:
                    {
                        switch (App.NfcHelper.GetNFC_OperatingState())
                        {
                            // On a plain tag intent only mode_write writes, here on the UI
                            // thread; mode_write_Retry is ignored.
                            case nfcOperatingState.mode_write:
                                {
                                    App.NfcHelper.SetNFC_OperatingState(nfcOperatingState.mode_writing);
                                    Vibrate(250);

                                    //create the data for the tag
                                    bool WriteSuccess = WriteNdefs(intent, App.NdefDetailsList);

                                    Vibrate(250);
                                    App.NfcHelper.SetNFC_OperatingState((WriteSuccess) ? nfcOperatingState.mode_Idle : nfcOperatingState.mode_TagLost);
                                }
                                break;
                            case nfcOperatingState.mode_Read:
                                {
                                    Vibrate(1000); // let the app know the tag has been read
                                    ReadNdefs(intent, App.NdefDetailsList);

                                    Vibrate(250); // signal read is done
                                    App.NfcHelper.SetNFC_OperatingState(nfcOperatingState.mode_Idle);
                                }
                                break;
                        }
                    }
                    break;
                case NfcAdapter.ActionAdapterStateChanged:
                case NfcAdapter.ActionTechDiscovered:
                default:
                    break;
            }
        }

        /// <summary>
        /// True only if the tag supports NDEF, is writable and the encoded message fits: a 200-byte
        /// message on a tag with MaxSize 137 returns false with nothing written. Exceptions give
        /// false, and a connection left open is closed.
        /// </summary>
        private bool TryAndWriteToTag(Tag tag, NdefMessage msg)
        {
            bool result = false; //assume false to kick things off
            Android.Nfc.Tech.Ndef ndef = Android.Nfc.Tech.Ndef.Get(tag); //get the Ndef object

            if (ndef != null && ndef.IsWritable)
            {
                try
                {
                    ndef.Connect();

                    //Get the size of the message and compare it with the size of the tag
                    int size = msg.ToByteArray().Length;

                    if (ndef.MaxSize >= size)
                    {
                        ndef.WriteNdefMessage(msg);
                        result = true;
                    }
                }
                catch
                {
                }

                if (ndef.IsConnected)
                    ndef.Close();
            }

            return result;
        }

        /// <summary>
        /// The page's custom back action comes first. Otherwise a non-root page is notified and
        /// popped, and at the root the home screen is shown instead of ending the activity.
        /// MainMenu's stack must hold at least one page.
        /// </summary>
        public override void OnBackPressed()
        {
            Page MainMenu = App.MainMenu;

            if (MainMenu != null)
            {
                IReadOnlyList<Page> stack = MainMenu.Navigation.NavigationStack;

                //check to see if the page requires a custom back button
                var content = stack[stack.Count - 1] as BackButtonInterceptedContentPage;
                if (content?.CustomBackButtonAction != null)
                {
                    content.CustomBackButtonAction();
                    return;
                }

                if (MainMenu.Navigation.NavigationStack.Count > 1)
                {
                    IReadOnlyList<Page> stackBeforeBack = MainMenu.Navigation.NavigationStack;
                    stackBeforeBack[stackBeforeBack.Count - 1].SendBackButtonPressed();

                    // Read again after SendBackButtonPressed so the pop acts on whatever page is
                    // on top at that point.
                    IReadOnlyList<Page> stackAfterBack = MainMenu.Navigation.NavigationStack;
                    stackAfterBack[stackAfterBack.Count - 1].Navigation.PopAsync();
                }
                else
                {
                    Intent homeIntent = new Intent(Intent.ActionMain);
                    homeIntent.AddCategory(Intent.CategoryHome);
                    StartActivity(homeIntent);
                }
            }
            else
            {
                base.OnBackPressed();
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // This item id goes through OnBackPressed instead of the base handler.
            if (item.ItemId == 0x0102002c)
            {
                OnBackPressed();
                return false;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Duration in milliseconds. Any exception from Vibration.Vibrate is swallowed so NFC
        /// handling continues; the result is always true.
        /// </summary>
        private bool Vibrate(int timeout)
        {
            try
            {
                Vibration.Vibrate(timeout);
            }
            catch
            {
            }
            return true;
        }
    }
}

namespace WelriVik.Droid
{
    /// <summary>
    /// Operating state, support state and the five records are static and shared by every instance,
    /// but NFC_StateChanged belongs to each instance.
    /// </summary>
    class nfcHelper : InfcHelper
    {
        NfcAdapter mNfcAdapter;

        private NfcAdapter GetNfcAdapter()
        {
            return NfcAdapter.GetDefaultAdapter(Android.App.Application.Context);
        }

        private static nfcOperatingState NFC_OperatingState;
        private static nfcSupportState NFC_SupportState;

        public static NdefRecord record_Config;
        public static NdefRecord record_E;
        public static NdefRecord record_P;
        public static NdefRecord record_V;
        public static NdefRecord record_PLC;

        public event System.EventHandler NFC_StateChanged;

        /// <summary>
        /// Queries the adapter again on each call; with no adapter it also resets the operating
        /// state to mode_Inhibited, which raises NFC_StateChanged.
        /// </summary>
        public bool NFCSupported()
        {
            bool GotAdapter = false;
            mNfcAdapter = GetNfcAdapter();

            if (mNfcAdapter != null)
            {
                SetNFC_SupportState(nfcSupportState.Supported);
                GotAdapter = true;
            }
            else
            {
                SetNFC_SupportState(nfcSupportState.NotSupported);
                SetNFC_OperatingState(nfcOperatingState.mode_Inhibited);
            }
            return GotAdapter;
        }


        /// <summary>
        /// With no adapter it returns false and leaves the support state unchanged; only an adapter
        /// that is switched off sets NotEnabledDevice.
        /// </summary>
        public bool NFCEnabled()
        {
            bool NFCOn = false;
            mNfcAdapter = GetNfcAdapter();

            if (mNfcAdapter != null)
            {
                if (mNfcAdapter.IsEnabled)
                {
                    NFCOn = true;
                }
                else
                {
                    SetNFC_SupportState(nfcSupportState.NotEnabledDevice);
                }
            }
            return NFCOn;
        }


        public nfcOperatingState GetNFC_OperatingState()
        {
            return NFC_OperatingState;
        }


        /// <summary>
        /// The sender is the new state value, not this helper. The event is raised even when the
        /// state does not change.
        /// </summary>
        public bool SetNFC_OperatingState(nfcOperatingState Mode)
        {
            NFC_OperatingState = Mode;

            // Issue a CommandReady() event
            NFC_StateChanged?.Invoke(NFC_OperatingState, new EventArgs());

            return true;
        }


        public nfcSupportState GetNFC_SupportState()
        {
            return NFC_SupportState;
        }


        public bool SetNFC_SupportState(nfcSupportState Mode)
        {
            NFC_SupportState = Mode;
            return true;
        }


        /// <summary>
        /// All five records are cleared first, and only items with WriteRequired produce one, so a
        /// later item of the same type replaces an earlier one. An exception returns false and
        /// keeps the records built so far.
        /// </summary>
        public bool CreateNFCDataFiles()
        {
            //reset to null before creating them again
            nfcHelper.record_Config = null;
            nfcHelper.record_E = null;
            nfcHelper.record_P = null;
            nfcHelper.record_V = null;
            nfcHelper.record_PLC = null;

            try
            {
                foreach (var item in App.NdefDetailsList)
                {
                    Ndef_ConfigDetails Config = item as Ndef_ConfigDetails;
                    if (Config != null && Config.WriteRequired)
                    {
                        //force the version detail to reset
                        Config.Fw_VersionMajor = 65535;
                        Config.Fw_VersionMinor = 65535;
                        Config.Fw_VersionSVN = 65535;

                        Config.Encode();

                        //with NFC the mime type is important, the convention is important
                        byte[] mimeBytes = Encoding.UTF8.GetBytes(Ndef_ConfigDetails.nDefTypeName);
                        nfcHelper.record_Config = new NdefRecord(NdefRecord.TnfExternalType, mimeBytes, new byte[] { }, Config.rawData);
                    }

                    Ndef_Param_EdriveDetails paramE = item as Ndef_Param_EdriveDetails;
                    if (paramE != null && paramE.WriteRequired)
                    {
                        paramE.Encode();

                        //with NFC the mime type is important, the convention is important
                        byte[] mimeBytes = Encoding.UTF8.GetBytes(Ndef_Param_EdriveDetails.nDefTypeName);
                        nfcHelper.record_E = new NdefRecord(NdefRecord.TnfExternalType, mimeBytes, new byte[] { }, paramE.rawData);
                    }

                    Ndef_Param_PdriveDetails paramP = item as Ndef_Param_PdriveDetails;
                    if (paramP != null && paramP.WriteRequired)
                    {
                        paramP.Encode();

                        //with NFC the mime type is important, the convention is important
                        byte[] mimeBytes = Encoding.UTF8.GetBytes(Ndef_Param_PdriveDetails.nDefTypeName);
                        nfcHelper.record_P = new NdefRecord(NdefRecord.TnfExternalType, mimeBytes, new byte[] { }, paramP.rawData);
                    }

                    Ndef_Param_VdriveDetails paramV = item as Ndef_Param_VdriveDetails;
                    if (paramV != null && paramV.WriteRequired)
                    {
                        paramV.Encode();

                        //with NFC the mime type is important, the convention is important
                        byte[] mimeBytes = Encoding.UTF8.GetBytes(Ndef_Param_VdriveDetails.nDefTypeName);
                        nfcHelper.record_V = new NdefRecord(NdefRecord.TnfExternalType, mimeBytes, new byte[] { }, paramV.rawData);
                    }

                    Ndef_PLC_Details plc = item as Ndef_PLC_Details;
                    if (plc != null && plc.WriteRequired)
                    {
                        plc.Encode();

                        //with NFC the mime type is important, the convention is important
                        byte[] mimeBytes = Encoding.UTF8.GetBytes(Ndef_PLC_Details.nDefTypeName);
                        nfcHelper.record_PLC = new NdefRecord(NdefRecord.TnfExternalType, mimeBytes, new byte[] { }, plc.rawData);
                    }
                }
            }
            catch
            { return false; } //failed to allocate data

            return true;
        }
    }
}
