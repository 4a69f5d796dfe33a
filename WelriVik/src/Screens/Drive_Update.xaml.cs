using System;
using System.Collections.Generic;
using System.Linq;

using Xamarin.Forms;
using WelriVik.Helpers;
using WelriVik.Globalisation;

namespace WelriVik.Screens
{
    /// <summary>
    /// Page for selecting firmware files and updating the drive over Bluetooth.
    /// </summary>
    public partial class Drive_Update : ContentPage
    {
        #region Private Variables


        bool lockInputs = false;
        bool TriggerCollector = false;
        String DownloadFileIO = null;
        String DownloadFilePower = null;

        LockPreventHelper PreventLock;

        fileHelper FileHelper = new fileHelper();

        #endregion

        #region Constructors
        /// <summary>
        /// Class constructor.
        /// </summary>
        public Drive_Update()
        {

            NavigationPage.SetBackButtonTitle(this, Resource.generic_back);

            InitializeComponent();

            //Setup the Product name in the page title.
            Title = Resource.ScreenTitle_OptiStickFirmwarUpgrade.ToUpper();

            //Initialise the prevent lock helper
            PreventLock = new LockPreventHelper();


            //Update Button Animations
            ApplyUpdateButton.TextColor = App.CompanyColour.DarkOnLight.BackGround;
            ApplyUpdateButton.BackgroundColor = App.CompanyColour.DarkOnLight.TextSubtle;


            //Setup the appearance of the page according to the allocated theme.
            SetupLabelText();
            SetupFontSize(18);           
            SetupDividerLines(App.CompanyColour.LightOnDark.BackGround);
            SetupLabelColoursAndAttributes(App.CompanyColour.LightOnDark.BackGround, FontAttributes.Bold);
            SetupPickerColours(App.CompanyColour.LightOnDark.BackGround);

            var gesture2 = new TapGestureRecognizer();
            gesture2.Tapped += OnAddressEntry;
            AddressEntry.GestureRecognizers.Add(gesture2);

            //Special Case of file selector. Users tap on text box rather than pressing a button.
            var gesture3 = new TapGestureRecognizer();
            gesture3.Tapped += OnfwIOEntry;
            fwIOEntry.GestureRecognizers.Add(gesture3);

            var gesture4 = new TapGestureRecognizer();
            gesture4.Tapped += OnfwPowerStageEntry;
            fwPowerStageEntry.GestureRecognizers.Add(gesture4);
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// Setting the font size of all labels on the page
        /// </summary>
        private void SetupFontSize(Double FontSize)
        {
            AddressLabel.FontSize = FontSize;
            fwIOLabel.FontSize = FontSize;
            fwPowerStageLabel.FontSize = FontSize;
        }

        /// <summary>
        /// Setup the initial values of all the labels on the page.
        /// </summary>
        private void SetupLabelText()
        {
            AddressLabel.Text = "Address";
            AddressEntry.Text = "1";

            fwIOLabel.Text = "IO";
            fwIOEntry.Text = "No File Selected";

            fwPowerStageLabel.Text = "Power Stage";
            fwPowerStageEntry.Text = "No File Selected";
        }

        /// <summary>
        /// Setup the colours of text on the entire page.
        /// </summary>
        private void SetupLabelColoursAndAttributes(Color companyColour, FontAttributes attribute)
        {
            AddressLabel.TextColor = companyColour;
            fwIOLabel.TextColor =  companyColour;
            fwPowerStageLabel.TextColor = companyColour;

            AddressLabel.FontAttributes = attribute;
            fwIOLabel.FontAttributes = attribute;
            fwPowerStageLabel.FontAttributes = attribute;
        }

        private void SetupPickerColours(Color companyColour)
        {
            AddressEntry.TextColor = companyColour;
            fwIOEntry.TextColor = companyColour;
            fwPowerStageEntry.TextColor = companyColour;
        }

        /// <summary>
        /// Setup the colours of the divider lines on the page.
        /// </summary>
        private void SetupDividerLines(Color companyColour)
        {
            dividerLine1.Color = dividerLine1.BackgroundColor = companyColour;
            dividerLine2.Color = dividerLine2.BackgroundColor = companyColour;
        }

        /// <summary>
        /// Handler for looking for connection loss event.
        /// </summary>
        private void App_ConnectionToStickLost(object sender, EventArgs e)
        {
            // The connection-lost event can be raised off the UI thread, so handling is marshalled
            // to the main thread before the page is touched or navigated.
            Device.BeginInvokeOnMainThread(async () =>
            {
                await App.HandleConnectionLost(this);
            });
        }

        /// <summary>
        /// Set the address to 1 before tasks perform 
        /// </summary>
        protected override async void OnAppearing()
        {
            // Subscribed here and removed in OnDisappearing, so the handler is attached only while
            // the page is visible; subscribing in the constructor would leave a stale handler
            // after the page is popped.
            App.OnConnectionToStickLost += App_ConnectionToStickLost;

            base.OnAppearing();

            AddressEntry.Text = "1";
            // Both selections are cleared every time the page appears, while the entry labels keep
            // their previous text, so a file name can still be shown after the selection behind it
            // has been reset to null.
            DownloadFileIO = null;
            DownloadFilePower = null;
        }

        /// <summary>
        /// Event handler for the UPDATE button
        /// </summary>
        private async void OnPressed_Button(object sender, EventArgs e)
        {
            // lockInputs is shared by every tap handler on the page, so a file picker cannot open
            // while an upload is running, and a second upload cannot start while one is already in
            // progress.
            if (lockInputs)
                return;

            lockInputs = true;

            Drive_Update_Over_Bluetooth ObjectDriveUpdate = new Drive_Update_Over_Bluetooth(this);
            // Either file name may still be null here when the user has not picked one or has
            // cancelled the picker.
            await ObjectDriveUpdate.Download(DownloadFileIO,DownloadFilePower);

            // lockInputs is reset only when Download returns normally, so an exception escaping it
            // leaves every input on the page locked.
            lockInputs = false;
        }

        /// <summary>
        /// Event handler for taps on the address entry.
        /// </summary>
        private async void OnAddressEntry(object sender, EventArgs e)
        {
            if (lockInputs)
                return;

            // Lock and release happen with nothing in between, so a tap on the address does
            // nothing apart from the lock check.
            lockInputs = true;

            lockInputs = false;

        }

        /// <summary>
        /// Event handler when user is selecting a firmware file.
        /// </summary>
        private async void OnfwIOEntry(object sender, EventArgs e)
        {

            if (lockInputs)
                return;

            lockInputs = true;

            var FilesList = FileHelper.GetFiles();
            List<String> ValidFile = new List<string>();

            //Find and store only the valid files.
            foreach (String Single in FilesList)
            {
                // A plain substring test, so any name that contains ".upgh" anywhere is accepted,
                // not only names that end with it; the IO and power stage pickers differ only in
                // this extension.
                if (Single.Contains(".upgh"))
                {
                     ValidFile.Add(Single);
                }
            }


            // When no files match, the action sheet offers only the cancel option.
            string UserSelection = await DisplayActionSheet(Resource.Generic_FileLoadSelectionString, Resource.Generic_CancelString, null, ValidFile.ToArray());

            // The sheet returns null when it is dismissed without a choice, so both null and the
            // cancel text count as no selection.
            if ((UserSelection != Resource.Generic_CancelString) && (UserSelection != null))
            {
                DownloadFileIO = UserSelection;
                fwIOEntry.Text = UserSelection;
            }
            else
            {
                DownloadFileIO = null;
                fwIOEntry.Text = "No File Selected";
            }

            lockInputs = false;

        }

        /// <summary>
        /// Event handler when user is selecting a firmware file.
        /// </summary>
        private async void OnfwPowerStageEntry(object sender, EventArgs e)
        {
            if (lockInputs)
                return;

            lockInputs = true;


            var FilesList = FileHelper.GetFiles();
            List<String> ValidFile = new List<string>();

            //Find and store only the valid files.
            foreach (String Single in FilesList)
            {
                // Same substring rule as the IO picker, but filtering for ".upgs".
                if (Single.Contains(".upgs"))
                {
                    ValidFile.Add(Single);
                }
            }


            string UserSelection = await DisplayActionSheet(Resource.Generic_FileLoadSelectionString, Resource.Generic_CancelString, null, ValidFile.ToArray());

            // Null or cancel clears the earlier power stage choice instead of keeping it.
            if ((UserSelection != Resource.Generic_CancelString) && (UserSelection != null))
            {
                fwPowerStageEntry.Text = UserSelection;
                DownloadFilePower = UserSelection;
            }
            else
            {
                fwPowerStageEntry.Text = "No File Selected";
                DownloadFilePower = null;
            }

            lockInputs = false;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // TriggerCollector is never set to true in this class, so the binding context and
            // content are kept unless other code changes the flag.
            if (TriggerCollector)
            {
                BindingContext = null;
                Content = null;
            }

            // Turns the lock prevention off whenever the page is left, whatever state the upload
            // was in.
            PreventLock.PreventLock(false);


            // Pairs with the subscription in OnAppearing, so a page that is no longer visible does
            // not react to connection loss.
            App.OnConnectionToStickLost -= App_ConnectionToStickLost;
        }

        #endregion
        #region public Properties

        /// <summary>
        /// Initial page title used by the page layout.
        /// </summary>
        public static string PageName = "";

        private float _progressfwIOValue;

        /// <summary>
        /// Helper property to control the progress of the File loading on drive Connection.
        /// </summary>
        public float ProgressfwIOValue
        {
            get { return _progressfwIOValue; }
            set
            {
                _progressfwIOValue = value;
                // The bar is set directly as well as the backing field, so progress shows without
                // any binding.
                fwIOProgressBar.Progress = value;
                // The raised name is the control's name, not the property's, so bindings to
                // ProgressfwIOValue get no notification.
                OnPropertyChanged($"fwIOProgressBar");
            }
        }

        private float _progressfwPowerValue;

        /// <summary>
        /// Helper property to control the progress of the File loading on drive Connection.
        /// </summary>
        public float ProgressfwPowerValue
        {
            get { return _progressfwPowerValue; }
            set
            {
                _progressfwPowerValue = value;
                fwPowerProgressBar.Progress = value;
                // Same as the IO property: the name raised is the control's, not
                // ProgressfwPowerValue.
                OnPropertyChanged($"fwPowerProgressBar");
            }
        }


        #endregion
    }
}
