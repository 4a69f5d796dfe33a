using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using NLog;
using WelriVik.Communications;
using WelriVik.Globalisation;
using WelriVik.Ndef;
using WelriVik.Parameter;
using Xamarin.Forms;

namespace WelriVik.Screens
{
    /// <summary>
    /// Puts NFC in read mode and waits for the stick's tag. The activity reads the tag into
    /// App.NdefDetailsList and goes back to idle; then each parameter set that holds values is
    /// made into the parameter file of its drive, and the page returns to NFC_Main.
    /// </summary>
    public sealed partial class NFC_Read : ContentPage
    {
        static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public NFC_Read()
        {
            InitializeComponent();

            BackgroundColor = App.CompanyColour.LightOnDark.BackGround;
            Title = Resource.ScreenTitle_NFC_Read.ToUpper();

            Label_UserPrompt.TextColor = App.CompanyColour.LightOnDark.Text;
            Label_UserPrompt.Text = "<html><body>" + String.Format(Resource.NFC_UserPrompt_Android, BrandingStrings.OptistickSmartName_HTML) + "</body></html>";

            StartReading();
        }

        private void StartReading()
        {
            App.NfcHelper.NFC_StateChanged += NFC_Read_NFC_StateChanged;
            App.NfcHelper.SetNFC_OperatingState(nfcOperatingState.mode_Read);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Leaving without a read: NFC_Main sets idle when it shows again.
            App.NfcHelper.NFC_StateChanged -= NFC_Read_NFC_StateChanged;
        }

        private void NFC_Read_NFC_StateChanged(object sender, EventArgs e)
        {
            // The sender is the new state; idle follows a completed read.
            if ((nfcOperatingState)sender != nfcOperatingState.mode_Idle)
            {
                return;
            }
            App.NfcHelper.NFC_StateChanged -= NFC_Read_NFC_StateChanged;
            Device.BeginInvokeOnMainThread(async () => await ReadComplete());
        }

        private async Task ReadComplete()
        {
            if (App.NdefDetailsList.Count == 0)
            {
                Logger.Warn("No data on the tag");
                await DisplayAlert(Resource.NFC_Error.ToUpper(), Resource.NFCRead_NofilesFoundDialog, Resource.Generic_OkString);
                StartReading();
                return;
            }
            if (App.NdefDetailsList.Any(item => !item.isValid)
                && !await DisplayAlert(Resource.NFC_Error.ToUpper(), Resource.NFCRead_ifErrorContinuesDialog, Resource.Generic_Yes_string, Resource.Generic_No_string))
            {
                StartReading();
                return;
            }

            foreach (Ndef_ParamSetDetails set in App.NdefDetailsList.OfType<Ndef_ParamSetDetails>())
            {
                MakeParameterFile(set);
            }
            Logger.Info($"{App.NdefDetailsList.Count} records read from the tag");
            await Navigation.PopAsync();
        }

        /// <summary>
        /// The set's values (and user defaults) are the words the stick stores for it, so they
        /// give the drive and its parameter file as a Bluetooth read of the set does. A set for a
        /// drive with no loaded definition is left without a file.
        /// </summary>
        private static void MakeParameterFile(Ndef_ParamSetDetails set)
        {
            if (set.Parameter_Data == null)
            {
                return;
            }
            DriveTypeEnum type = set is Ndef_Param_EdriveDetails ? DriveTypeEnum.Edrive
                : set is Ndef_Param_PdriveDetails ? DriveTypeEnum.Pdrive : DriveTypeEnum.Vdrive;
            ParameterSetReadResult result = StickStorage.DriveFromSet(type, Words(set.Parameter_Data),
                set.UserDefaultParam_Data == null ? null : Words(set.UserDefaultParam_Data));
            if (result.Drive == null)
            {
                Logger.Warn($"{type} set: {result.Status}");
                return;
            }
            set.CompressedFileBytes = ParameterSetFileMethods.CompressParameterListToByteArray(result.Drive);
            set.DefaultFileName = result.Drive.FileName;
            set.SaveButtonImage = "floppy.png";
        }

        private static List<int> Words(byte[] data)
        {
            return Enumerable.Range(0, data.Length / 2).Select(i => data[2 * i] | data[2 * i + 1] << 8).ToList();
        }
    }
}
