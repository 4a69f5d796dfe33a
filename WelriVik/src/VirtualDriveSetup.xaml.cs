/*
 * Runs a cascading form that builds a virtual drive's parameter set. The drive type chosen in the
 * first picker fills the firmware-version picker, and each later picker (power unit, power rating,
 * size, input voltage, input phase) is filled from VirtualDrive_Helper using every choice above
 * it. Each SelectedIndexChanged handler clears and deselects all pickers below its own, stores its
 * choice in a Selected_ field, refills the next picker, auto-selects it when it holds exactly one
 * entry, and calls GUI_Enable_Disable to unlock that picker and scroll to it. drive_def and
 * drive_codes are loaded once a power unit is picked and are shared by every later handler and by
 * the button. The button turns the choices into a DriveDetails and saves it as a compressed
 * parameter file. On success it stores the picker indices in Settings, which the constructor
 * replays in top-down order to restore the form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelriVik.Globalisation;
using WelriVik.Helpers;
using WelriVik.OptibusMessageHelpers;
using WelriVik.Parameter;
using WelriVik.Screens;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelriVik
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VirtualDriveSetup : ContentPage
    {      
        /// <summary>
        /// Text of the chosen entries, captured by each picker's handler and read by handlers
        /// further down and by the button. They are not cleared when an upstream picker changes, so
        /// only a picker's SelectedIndex shows whether its value is current.
        /// </summary>
        string Selected_driveType;
        string Selected_softwareVersion;
        string Selected_powerUnit;
        string Selected_powerRating;
        string Selected_size;
        string Selected_driveProtocol;
        string Selected_voltage;
        /// <summary>
        /// True when the chosen power unit is the kW resource text, false for HP; every helper
        /// query below power unit receives it so that ratings are matched in the chosen unit.
        /// </summary>
        bool Selected_isKw;


        /// <summary>
        /// Definition for the chosen type and firmware version, reloaded in
        /// PowerUnitPicker_SelectedIndexChanged; the button reads its comms protocol, type code, ID
        /// and output phases.
        /// </summary>
        DriveDefinition drive_def;
        /// <summary>
        /// Rating codes of drive_def; the power-rating, size, voltage and phase queries all filter
        /// this array.
        /// </summary>
        driveCodeType[] drive_codes;
        List<string> driveCodes = new List<string>();
        /// <summary>
        /// Rating code resolved by GetDriveCode once size, power, unit, voltage and phase are
        /// known; saved as DriveRatingCode.
        /// </summary>
        int drivecodeSelected;
        /// <summary>
        /// True when the chosen input phase is the single-phase text; saved as InPhase "1",
        /// otherwise "0".
        /// </summary>
        bool Is_one_phaseInput;
        VirtualDrive_Helper VirtualDriveHelp = new VirtualDrive_Helper();
        /// <summary>
        /// Background for the grid of a picker that is still locked; EnableColour is transparent,
        /// so an unlocked row shows the page behind it.
        /// </summary>
        Color DisabledColour = Color.FromHex("#FFe5e5e5");
        Color EnableColour = Color.Transparent;

        /// <summary>
        /// Set while Button_Clicked runs, so a second tap during the awaited save returns at once
        /// instead of saving twice.
        /// </summary>
        bool lockInputs;

        /// <summary>
        /// Names the picker the user has just filled. GUI_Enable_Disable enables every picker up to
        /// the one after it, so each stage unlocks one more row.
        /// </summary>
        enum DriveSetupStage { start, driveType, firmWareVersion, powerUnit, powerRating, driveSize, outputVoltage, end }

        /// <summary>
        /// Fills the drive-type picker, locks every later picker, replays the saved selections and
        /// then applies the company colours.
        /// </summary>
        public VirtualDriveSetup()
        {
            InitializeComponent();
            List<string> drive_types = new List<string>();
            Title = Resource.ScreenTitle_createVirtualParameterSet.ToUpper();
            drive_types = VirtualDriveHelp.GetDriveTypeName();
            SetupLabelText();
            SetupFontSize(18);
            //Pickers
            foreach (string dt in drive_types)
            {
                driveTypePicker.Items.Add(dt);
            }
            // Locks everything below drive type before the restore, because each restored index
            // fires its picker's handler, which moves the stage forward again.
            GUI_Enable_Disable(DriveSetupStage.start);

            //Restore previous pickers selctions and entry.
            DriveNameEntry.Text = Helpers.Settings.DriveName;
            // Order matters: setting a picker's SelectedIndex fires its handler, which fills the
            // next picker, so each following assignment has items to select. Reordering these
            // lines would leave the later pickers empty after a restore.
            driveTypePicker.SelectedIndex = Helpers.Settings.DriveTypeIndex;
            swareVersionPicker.SelectedIndex = Helpers.Settings.SoftwareVersionIndex;
            PowerUnitPicker.SelectedIndex = Helpers.Settings.PowerUnitIndex;
            outputPowerPicker.SelectedIndex = Helpers.Settings.PowerRatingIndex;
            sizePicker.SelectedIndex = Helpers.Settings.SizeIndex;
            voltagePicker.SelectedIndex = Helpers.Settings.VoltageIndex;
            inputPhasePicker.SelectedIndex = Helpers.Settings.InputPhaseIndex;

            //Styling
            SetupDividerLines(App.CompanyColour.LightOnDark.BackGround);
            SetupLabelColoursAndAttributes(App.CompanyColour.LightOnDark.BackGround, FontAttributes.Bold);
            SetupPickerColours(App.CompanyColour.LightOnDark.BackGround);
            CreateParameterButton.BorderColor = App.CompanyColour.LightOnDark.BackGround;
            CreateParameterButton.BackgroundColor = App.CompanyColour.LightOnDark.BackGround;
            CreateParameterButton.TextColor = App.CompanyColour.LightOnDark.Text;
        }

        /// <summary>
        /// Applies one font size to all eight field labels; the constructor passes 18.
        /// </summary>
        private void SetupFontSize(double FontSize)
        {
            driveNameLabel.FontSize = FontSize;
            DriveTypeLabel.FontSize = FontSize;
            softwareLabel.FontSize = FontSize;
            powerUnitLabel.FontSize = FontSize;
            outputPowerLabel.FontSize = FontSize;
            SizeLabel.FontSize = FontSize;
            voltageLabel.FontSize = FontSize;
            inputPhaseLabel.FontSize = FontSize;
        }

        /// <summary>
        /// Each resource string is assigned twice, as the label text and as the entry placeholder
        /// or picker title, so the label and the picker dialog always show the same wording.
        /// </summary>
        private void SetupLabelText()
        {
            DriveNameEntry.Placeholder = driveNameLabel.Text = Resource.VirtualDrive_DriveName;
            driveTypePicker.Title = DriveTypeLabel.Text = Resource.VirtualDrive_DriveType;
            swareVersionPicker.Title = softwareLabel.Text = Resource.VirtualDrive_FirmwareVersion;
            PowerUnitPicker.Title = powerUnitLabel.Text = Resource.VirtualDrive_PowerUnit;
            outputPowerPicker.Title = outputPowerLabel.Text = Resource.VirtualDrive_PowerRating;
            sizePicker.Title = SizeLabel.Text = Resource.VirtualDrive_DriveSize;
            voltagePicker.Title = voltageLabel.Text = Resource.VirtualDrive_InputVoltage;
            inputPhasePicker.Title = inputPhaseLabel.Text = Resource.VirtualDrive_InputPhases;

            CreateParameterButton.Text = Resource.CreateParameterSet;
        }        

        /// <summary>
        /// Gives every field label the same text colour and font attributes; the constructor passes
        /// the company background colour and bold.
        /// </summary>
        private void SetupLabelColoursAndAttributes(Color companyColour, FontAttributes attribute)
        {
            driveNameLabel.TextColor = companyColour;
            DriveTypeLabel.TextColor = companyColour;
            softwareLabel.TextColor = companyColour;
            powerUnitLabel.TextColor = companyColour;
            outputPowerLabel.TextColor = companyColour;
            SizeLabel.TextColor = companyColour;
            voltageLabel.TextColor = companyColour;
            inputPhaseLabel.TextColor = companyColour;

            driveNameLabel.FontAttributes = attribute;
            DriveTypeLabel.FontAttributes = attribute;
            softwareLabel.FontAttributes = attribute;
            powerUnitLabel.FontAttributes = attribute;
            outputPowerLabel.FontAttributes = attribute;
            SizeLabel.FontAttributes = attribute;
            voltageLabel.FontAttributes = attribute;
            inputPhaseLabel.FontAttributes = attribute;
        }

        /// <summary>
        /// Colours the text of the name entry and of all seven pickers with the company colour.
        /// </summary>
        private void SetupPickerColours(Color companyColour) 
        {
            DriveNameEntry.TextColor = companyColour;
            driveTypePicker.TextColor = companyColour;
            swareVersionPicker.TextColor = companyColour;
            PowerUnitPicker.TextColor = companyColour;
            outputPowerPicker.TextColor = companyColour;
            sizePicker.TextColor = companyColour;
            voltagePicker.TextColor = companyColour;
            inputPhasePicker.TextColor = companyColour;
        }

        /// <summary>
        /// Each divider takes the company colour both as its line colour and as its background.
        /// </summary>
        private void SetupDividerLines(Color companyColour)
        {
            dividerLine1.Color = dividerLine1.BackgroundColor = companyColour;
            dividerLine2.Color = dividerLine2.BackgroundColor = companyColour;
            dividerLine3.Color = dividerLine3.BackgroundColor = companyColour;
            dividerLine5.Color = dividerLine5.BackgroundColor = companyColour;
            dividerLine6.Color = dividerLine6.BackgroundColor = companyColour;
            dividerLine7.Color = dividerLine7.BackgroundColor = companyColour;
            dividerLine8.Color = dividerLine8.BackgroundColor = companyColour; 
        }

        /// <summary>
        /// Enables the pickers up to the stage's next row, greys the grids of the rows that stay
        /// locked, and scrolls to the row just unlocked. Being async void, it returns to its caller
        /// at the first await, so handlers keep filling pickers while the scroll runs. The end
        /// stage neither scrolls nor changes the input-phase picker's enabled state.
        /// </summary>
        async void GUI_Enable_Disable(DriveSetupStage stage)
        {
            switch (stage)
            {
                // Only drive type is open; every other row is greyed and the page scrolls back to
                // the top.
                case DriveSetupStage.start:
                    driveTypePicker.IsEnabled = true;
                    swareVersionPicker.IsEnabled = false;
                    PowerUnitPicker.IsEnabled = false;
                    outputPowerPicker.IsEnabled = false;
                    sizePicker.IsEnabled = false;
                    voltagePicker.IsEnabled = false;
                    inputPhasePicker.IsEnabled = false;
                    //frame colours
                    driveTypeGrid.BackgroundColor = EnableColour;
                    softwareGrid.BackgroundColor = DisabledColour;
                    powerUnitGrid.BackgroundColor = DisabledColour;
                    outputPowerGrid.BackgroundColor = DisabledColour;
                    driveSizeGrid.BackgroundColor = DisabledColour;
                    voltageGrid.BackgroundColor = DisabledColour;
                    SinglePhaseGrid.BackgroundColor = DisabledColour;
                    //Scroll to top.
                    await PageScrollView.ScrollToAsync(driveTypePicker, ScrollToPosition.Start, true);
                    break;

                // A drive type has been chosen, so the firmware-version row opens as well.
                case DriveSetupStage.driveType:
                    driveTypePicker.IsEnabled = true;
                    swareVersionPicker.IsEnabled = true;
                    PowerUnitPicker.IsEnabled = false;
                    outputPowerPicker.IsEnabled = false;
                    sizePicker.IsEnabled = false;
                    voltagePicker.IsEnabled = false;
                    inputPhasePicker.IsEnabled = false;
                    //frame colours
                    driveTypeGrid.BackgroundColor = EnableColour;
                    softwareGrid.BackgroundColor = EnableColour;
                    powerUnitGrid.BackgroundColor = DisabledColour;
                    outputPowerGrid.BackgroundColor = DisabledColour;
                    driveSizeGrid.BackgroundColor = DisabledColour;
                    voltageGrid.BackgroundColor = DisabledColour;
                    SinglePhaseGrid.BackgroundColor = DisabledColour;
                    await PageScrollView.ScrollToAsync(swareVersionPicker, ScrollToPosition.Start, true);
                    break;

                case DriveSetupStage.firmWareVersion:
                    driveTypePicker.IsEnabled = true;
                    swareVersionPicker.IsEnabled = true;
                    PowerUnitPicker.IsEnabled = true;
                    outputPowerPicker.IsEnabled = false;
                    sizePicker.IsEnabled = false;
                    voltagePicker.IsEnabled = false;
                    inputPhasePicker.IsEnabled = false;
                    //frame colours
                    driveTypeGrid.BackgroundColor = EnableColour;
                    softwareGrid.BackgroundColor = EnableColour;
                    powerUnitGrid.BackgroundColor = EnableColour;
                    outputPowerGrid.BackgroundColor = DisabledColour;
                    driveSizeGrid.BackgroundColor = DisabledColour;
                    voltageGrid.BackgroundColor = DisabledColour;
                    SinglePhaseGrid.BackgroundColor = DisabledColour;
                    await PageScrollView.ScrollToAsync(PowerUnitPicker, ScrollToPosition.Start, true);
                    break;

                case DriveSetupStage.powerUnit:
                    driveTypePicker.IsEnabled = true;
                    swareVersionPicker.IsEnabled = true;
                    PowerUnitPicker.IsEnabled = true;
                    outputPowerPicker.IsEnabled = true;
                    sizePicker.IsEnabled = false;
                    voltagePicker.IsEnabled = false;
                    inputPhasePicker.IsEnabled = false;
                    //frame colours
                    driveTypeGrid.BackgroundColor = EnableColour;
                    softwareGrid.BackgroundColor = EnableColour;
                    powerUnitGrid.BackgroundColor = EnableColour;
                    outputPowerGrid.BackgroundColor = EnableColour;
                    driveSizeGrid.BackgroundColor = DisabledColour;
                    voltageGrid.BackgroundColor = DisabledColour;
                    SinglePhaseGrid.BackgroundColor = DisabledColour;
                    await PageScrollView.ScrollToAsync(outputPowerPicker, ScrollToPosition.Start, true);
                    break;

                case DriveSetupStage.powerRating:
                    driveTypePicker.IsEnabled = true;
                    swareVersionPicker.IsEnabled = true;
                    PowerUnitPicker.IsEnabled = true;
                    outputPowerPicker.IsEnabled = true;
                    sizePicker.IsEnabled = true;
                    voltagePicker.IsEnabled = false;
                    inputPhasePicker.IsEnabled = false;
                    //frame colours
                    driveTypeGrid.BackgroundColor = EnableColour;
                    softwareGrid.BackgroundColor = EnableColour;
                    powerUnitGrid.BackgroundColor = EnableColour;
                    outputPowerGrid.BackgroundColor = EnableColour;
                    driveSizeGrid.BackgroundColor = EnableColour;
                    voltageGrid.BackgroundColor = DisabledColour;
                    SinglePhaseGrid.BackgroundColor = DisabledColour;
                    await PageScrollView.ScrollToAsync(sizePicker, ScrollToPosition.Start, true);
                    break;

                case DriveSetupStage.driveSize:
                    driveTypePicker.IsEnabled = true;
                    swareVersionPicker.IsEnabled = true;
                    PowerUnitPicker.IsEnabled = true;
                    outputPowerPicker.IsEnabled = true;
                    sizePicker.IsEnabled = true;
                    voltagePicker.IsEnabled = true;
                    inputPhasePicker.IsEnabled = false;
                    //frame colours
                    driveTypeGrid.BackgroundColor = EnableColour;
                    softwareGrid.BackgroundColor = EnableColour;
                    powerUnitGrid.BackgroundColor = EnableColour;
                    outputPowerGrid.BackgroundColor = EnableColour;
                    driveSizeGrid.BackgroundColor = EnableColour;
                    voltageGrid.BackgroundColor = EnableColour;
                    SinglePhaseGrid.BackgroundColor = DisabledColour;
                    await PageScrollView.ScrollToAsync(voltagePicker, ScrollToPosition.Start, true);
                    break;

                // A voltage has been chosen, so every picker is open, including input phase.
                case DriveSetupStage.outputVoltage:
                    driveTypePicker.IsEnabled = true;
                    swareVersionPicker.IsEnabled = true;
                    PowerUnitPicker.IsEnabled = true;
                    outputPowerPicker.IsEnabled = true;
                    sizePicker.IsEnabled = true;
                    voltagePicker.IsEnabled = true;
                    inputPhasePicker.IsEnabled = true;
                    //frame colours
                    driveTypeGrid.BackgroundColor = EnableColour;
                    softwareGrid.BackgroundColor = EnableColour;
                    powerUnitGrid.BackgroundColor = EnableColour;
                    outputPowerGrid.BackgroundColor = EnableColour;
                    driveSizeGrid.BackgroundColor = EnableColour;
                    voltageGrid.BackgroundColor = EnableColour;
                    SinglePhaseGrid.BackgroundColor = EnableColour;
                    await PageScrollView.ScrollToAsync(inputPhasePicker, ScrollToPosition.Start, true);
                    break;

                // Shows every row as open but leaves inputPhasePicker.IsEnabled as it was and does
                // not scroll.
                case DriveSetupStage.end:
                    driveTypePicker.IsEnabled = true;
                    swareVersionPicker.IsEnabled = true;
                    PowerUnitPicker.IsEnabled = true;
                    outputPowerPicker.IsEnabled = true;
                    sizePicker.IsEnabled = true;
                    voltagePicker.IsEnabled = true;
                    //frame colours
                    driveTypeGrid.BackgroundColor = EnableColour;
                    softwareGrid.BackgroundColor = EnableColour;
                    powerUnitGrid.BackgroundColor = EnableColour;
                    outputPowerGrid.BackgroundColor = EnableColour;
                    driveSizeGrid.BackgroundColor = EnableColour;
                    voltageGrid.BackgroundColor = EnableColour;
                    SinglePhaseGrid.BackgroundColor = EnableColour;
                    break;
            }
        }

        /// <summary>
        /// Fires on every drive-type change, including the one the constructor triggers during the
        /// restore. Sort followed by Reverse lists the versions in descending string order; for
        /// example "1.2", "1.10", "1.3" sort to "1.10", "1.2", "1.3" and are shown as "1.3", "1.2",
        /// "1.10".
        /// </summary>
        private void DriveTypePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            List<string> software = new List<string>();
            // Clearing and then deselecting each lower picker leaves it with no selection, so its
            // handler skips its work and the button's checks fail until the user picks again.
            swareVersionPicker.Items.Clear();
            swareVersionPicker.SelectedIndex = -1;
            outputPowerPicker.Items.Clear();
            outputPowerPicker.SelectedIndex = -1;
            PowerUnitPicker.Items.Clear();
            PowerUnitPicker.SelectedIndex = -1;
            sizePicker.Items.Clear();
            sizePicker.SelectedIndex = -1;
            voltagePicker.Items.Clear();
            voltagePicker.SelectedIndex = -1;
            inputPhasePicker.Items.Clear();
            inputPhasePicker.SelectedIndex = -1;

            string drive = driveTypePicker.Items[driveTypePicker.SelectedIndex];
            List<string> softwareVer = VirtualDriveHelp.GetSoftwareVersions(drive);

            Selected_driveType = drive;
            // Unlocks the firmware row and starts the scroll before the list is filled; the scroll
            // is not awaited.
            GUI_Enable_Disable(DriveSetupStage.driveType);
            softwareVer.Sort();
            softwareVer.Reverse();
            foreach (string sv in softwareVer)
            {
                swareVersionPicker.Items.Add(sv);
            }

            // With a single version, selecting it fires SwareVersionPicker_SelectedIndexChanged at
            // once, so the form moves on without a tap.
            if (swareVersionPicker.Items.Count == 1) { swareVersionPicker.SelectedIndex = 0; }

        }

        /// <summary>
        /// Clears everything below firmware version and, for a real selection, offers the two power
        /// units. The -1 check matters because the upstream handler's clearing of this picker can
        /// fire this handler with nothing selected.
        /// </summary>
        private void SwareVersionPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            outputPowerPicker.Items.Clear();
            outputPowerPicker.SelectedIndex = -1;
            PowerUnitPicker.Items.Clear();
            PowerUnitPicker.SelectedIndex = -1;
            sizePicker.Items.Clear();
            sizePicker.SelectedIndex = -1;
            voltagePicker.Items.Clear();
            voltagePicker.SelectedIndex = -1;
            inputPhasePicker.Items.Clear();
            inputPhasePicker.SelectedIndex = -1;

            if (swareVersionPicker.SelectedIndex != -1)
            {
                Selected_softwareVersion = swareVersionPicker.Items[swareVersionPicker.SelectedIndex];
                GUI_Enable_Disable(DriveSetupStage.firmWareVersion);
                // kW is always index 0 and HP index 1, so a saved PowerUnitIndex of 0 restores kW.
                PowerUnitPicker.Items.Add(Resource.Generic_kW);
                PowerUnitPicker.Items.Add(Resource.Generic_HP);
            }
        }

        private void PowerUnitPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            
            outputPowerPicker.Items.Clear();
            outputPowerPicker.SelectedIndex = -1;
            sizePicker.Items.Clear();
            sizePicker.SelectedIndex = -1;
            voltagePicker.Items.Clear();
            voltagePicker.SelectedIndex = -1;
            inputPhasePicker.Items.Clear();
            inputPhasePicker.SelectedIndex = -1;

            if (PowerUnitPicker.SelectedIndex != -1)
            {
                Selected_powerUnit = PowerUnitPicker.Items[PowerUnitPicker.SelectedIndex];
                // Compared with the displayed resource text rather than the index, so both must
                // come from the same resource.
                Selected_isKw = (Selected_powerUnit == Resource.Generic_kW) ? true : false;
                // Drops the first character of the chosen version text and parses the rest as a
                // decimal, e.g. "X2.05" looks up version 2.05. decimal.Parse uses the current
                // culture, so the rest must use its decimal separator.
                drive_def = VirtualDriveHelp.GetDriveDefinition(Selected_driveType, decimal.Parse(Selected_softwareVersion.Remove(0, 1)));
                // drive_codes is loaded here and reused by every later handler, so a new type or
                // version only reaches the queries below once a unit is picked again.
                drive_codes = VirtualDriveHelp.GetDriveCodes(drive_def);

                // Only the PowerRating text of each entry is listed, in the order the helper
                // returns it.
                List<string> powerRatings = VirtualDriveHelp.GetPowerRating(drive_codes, Selected_isKw).Select(p => p.PowerRating).ToList();
                GUI_Enable_Disable(DriveSetupStage.powerUnit);
                
                driveCodes.Clear();

                foreach (string pr in powerRatings)
                {
                    outputPowerPicker.Items.Add(pr);
                }
                // A single rating is selected at once, which fires
                // OutputPowerPicker_SelectedIndexChanged and fills the sizes.
                if (outputPowerPicker.Items.Count == 1) { outputPowerPicker.SelectedIndex = 0; }
            }
        }

        

        /// <summary>
        /// Clears size, voltage and phase, then lists the drive sizes that match the chosen rating
        /// in the chosen unit.
        /// </summary>
        private void OutputPowerPicker_SelectedIndexChanged(object sender, EventArgs e)
        {
        
            sizePicker.Items.Clear();
            sizePicker.SelectedIndex = -1;
            voltagePicker.Items.Clear();
            voltagePicker.SelectedIndex = -1;
            inputPhasePicker.Items.Clear();
            inputPhasePicker.SelectedIndex = -1;

            if (outputPowerPicker.SelectedIndex != -1)
            {
                Selected_powerRating = outputPowerPicker.Items[outputPowerPicker.SelectedIndex];
                List<string> sizes = new List<string>();
                sizes = VirtualDriveHelp.GetDriveSizes(drive_codes, Selected_powerRating, Selected_isKw);
                GUI_Enable_Disable(DriveSetupStage.powerRating);
                driveCodes.Clear();
                // Sort here is a string sort, so sizes "3", "10" and "9" are listed as "10", "3",
                // "9".
                sizes.Sort();
                foreach (string si in sizes)
                {
                    sizePicker.Items.Add(si);
                }
                // A single size is selected at once, which fires SizePicker_SelectedIndexChanged
                // and fills the voltages.
                if (sizePicker.Items.Count == 1) { sizePicker.SelectedIndex = 0; }
            }
        }

        /// <summary>
        /// Clears voltage and phase and, when a size is selected, lists the distinct voltages for
        /// the chosen size, rating and unit.
        /// </summary>
        private void SizePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            voltagePicker.Items.Clear();
            voltagePicker.SelectedIndex = -1;
            inputPhasePicker.Items.Clear();
            inputPhasePicker.SelectedIndex = -1;
            // Disabled here, but the driveSize stage below enables it again, and that stage runs
            // even when no size is selected.
            voltagePicker.IsEnabled = false;

            if (sizePicker.SelectedIndex != -1)
            {
                Selected_size = sizePicker.Items[sizePicker.SelectedIndex];
                List<string> voltages = new List<string>();
                // int.Parse of the size text means every listed size must be a plain integer.
                // Distinct merges codes that share a voltage, e.g. a single-phase and a
                // three-phase code at the same voltage give one item, and the phase picker later
                // tells them apart.
                voltages = VirtualDriveHelp.GetDriveVoltageInfo(drive_codes, Selected_isKw, Selected_powerRating, int.Parse(Selected_size)).Select(v => v.Voltage).Distinct().ToList();

                voltages.Sort();
                foreach (string vo in voltages)
                {
                    voltagePicker.Items.Add(vo);
                }
                
            }
            driveCodes.Clear();
            GUI_Enable_Disable(DriveSetupStage.driveSize);
            // Comes after the stage update, so auto-selecting a lone voltage runs
            // VoltagePicker_SelectedIndexChanged, which then advances the stage to outputVoltage.
            if (voltagePicker.Items.Count == 1) { voltagePicker.SelectedIndex = 0; }
        }

        /// <summary>
        /// Lists the input phases that exist at the chosen voltage, then unlocks the phase row.
        /// </summary>
        private void VoltagePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            inputPhasePicker.Items.Clear();
            inputPhasePicker.SelectedIndex = -1;
            List<string> phases = new List<string>();
            if (voltagePicker.SelectedIndex != -1)
            {
                Selected_voltage = voltagePicker.Items[voltagePicker.SelectedIndex];
                // Queries the same voltage info again, keeps the entries at the chosen voltage and
                // maps each to the single- or three-phase text; duplicates are not removed here.
                phases = VirtualDriveHelp.GetDriveVoltageInfo(drive_codes, Selected_isKw, Selected_powerRating, int.Parse(Selected_size)).Where(v => v.Voltage == Selected_voltage).Select(v => v.IsSinglePhase ? Resource.VirtualDrive_SinglePhase : Resource.VirtualDrive_ThreePhase).ToList();                
                inputPhasePicker.Items.Clear();
                foreach (string ph in phases)
                {
                    inputPhasePicker.Items.Add(ph);
                }
                // With one phase, the rating code is resolved here first; setting SelectedIndex to
                // 0 then fires InputPhasePicker_SelectedIndexChanged, which resolves it again from
                // the same inputs.
                if (phases.Count == 1) {
                    Is_one_phaseInput = phases[0] == Resource.VirtualDrive_SinglePhase;
                    drivecodeSelected = VirtualDriveHelp.GetDriveCode(drive_codes, int.Parse(Selected_size), Selected_powerRating, Selected_isKw, int.Parse(Selected_voltage), Is_one_phaseInput);
                    inputPhasePicker.SelectedIndex = 0; }
            }
            // Runs even when no voltage is selected, unlocking the phase row over an empty list.
            GUI_Enable_Disable(DriveSetupStage.outputVoltage);
        }

        /// <summary>
        /// Resolves the rating code from all six choices; when the picker has just been cleared it
        /// does nothing and leaves the previous code in place.
        /// </summary>
        private void InputPhasePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (inputPhasePicker.SelectedIndex!=-1)
            {
                Is_one_phaseInput = (inputPhasePicker.Items[inputPhasePicker.SelectedIndex] == Resource.VirtualDrive_SinglePhase);
                drivecodeSelected = VirtualDriveHelp.GetDriveCode(drive_codes, int.Parse(Selected_size), Selected_powerRating,   Selected_isKw, int.Parse(Selected_voltage), Is_one_phaseInput);
            }
        }

        /// <summary>
        /// Builds, saves and, on success, remembers the configuration, then closes the page.
        /// </summary>
        async void Button_Clicked(object sender, EventArgs e)
        {
            //check inputs are not locked
            if (lockInputs) return;
            lockInputs = true;

            // The power unit is not checked directly: output power only has entries after a unit
            // has been chosen, so a selected rating implies one.
            if (swareVersionPicker.SelectedIndex != -1 && driveTypePicker.SelectedIndex != -1 && outputPowerPicker.SelectedIndex != -1
                && sizePicker.SelectedIndex != -1 && voltagePicker.SelectedIndex != -1 && inputPhasePicker.SelectedIndex != -1)
            {
                Selected_driveProtocol = drive_def.driveCommsProtocol;
                // Uses the same first-character strip as PowerUnitPicker_SelectedIndexChanged, so
                // the saved firmware version matches the one drive_def was loaded with.
                string firmwareVersion = Selected_softwareVersion.Remove(0, 1);
                // Address is fixed at 1. The type number is the DDF hex type code parsed, and the
                // type enum comes from that same number. PowerRating and DriveSize parse the
                // picker texts, so they must be numeric in the current culture.
                DriveDetails newDrivesPara = new DriveDetails
                {
                    Address = 1,
                    DriveFirmwareVersion = decimal.Parse(firmwareVersion),
                    DriveType = new Parameter_Helper().GetDriveTypeEnum(DDF_functions.ParseHexValue(drive_def.driveTypeCode)),
                    DriveTypeName=drive_def.driveID,
                    DriveTypeNumber = DDF_functions.ParseHexValue(drive_def.driveTypeCode),
                    DriveRatingCode = drivecodeSelected,
                    IsKw = Selected_isKw,
                    DriveName = DriveNameEntry.Text,
                    DriveSize = int.Parse(Selected_size),
                    PowerRating = double.Parse(Selected_powerRating),
                    DriveDefinition = drive_def,
                    OutPhase = drive_def.outputPhases,
                    InPhase = (Is_one_phaseInput?1:0).ToString(),
                };
                // Called with the filled-in details, so the groups come from the same definition,
                // firmware and rating code that are saved.
                newDrivesPara.GroupParameters = new DDF_functions().GetGroupsFromDDF(newDrivesPara);
                Byte[] b = ParameterSetFileMethods.CompressParameterListToByteArray(newDrivesPara, true);
                // The save counts as done when the helper returns a non-empty string; the file
                // name is the details' FileName plus the parameter extension.
                bool isSaved = await new fileHelper().SaveFile(newDrivesPara.FileName+ Cmn_Resource.fileEx_Parameter, b, this, FileTypeEnum.Parameter) != "";
                // Indices are stored only after a successful save, so a cancelled or failed save
                // keeps the choices from the last successful one.
                if (isSaved)
                {
                    //save user settings
                    Helpers.Settings.DriveName = DriveNameEntry.Text;
                    Helpers.Settings.DriveTypeIndex = driveTypePicker.SelectedIndex;
                    Helpers.Settings.SoftwareVersionIndex = swareVersionPicker.SelectedIndex;
                    Helpers.Settings.PowerUnitIndex = PowerUnitPicker.SelectedIndex;
                    Helpers.Settings.PowerRatingIndex = outputPowerPicker.SelectedIndex;
                    Helpers.Settings.SizeIndex = sizePicker.SelectedIndex;
                    Helpers.Settings.VoltageIndex = voltagePicker.SelectedIndex;
                    Helpers.Settings.InputPhaseIndex = inputPhasePicker.SelectedIndex;

                    // Returns to the previous page once the file is written and the choices are
                    // stored.
                    await Navigation.PopAsync();
                }
            }
            // Reached when a picker is empty, when the save fails and after the page pops, so the
            // button responds again.
            lockInputs = false;
        }
    }    
}
