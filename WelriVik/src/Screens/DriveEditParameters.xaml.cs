/*
 * Shows one drive parameter's current value, limits and defaults, and lets the user change it. A
 * DriveEditParametersCS helper does the bus reads and writes. Its two events deliver replies,
 * which the page matches to the current parameter, stores into it and redraws through
 * SetGuiValues. Appearing starts updates under a cancellation token and subscribes to
 * connection-lost events; disappearing cancels the token and unsubscribes. A tap on the value
 * pauses updates, may unlock the stick, asks for a new value, writes it, then resumes updates,
 * with _lockInputs and _ignoreDriveCommsLost guarding the whole sequence.
 */
using NLog;
using Microsoft.AppCenter.Analytics;
using WelriVik.Communications;
using WelriVik.Globalisation;
using WelriVik.optibus;
using WelriVik.Parameter;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading;

namespace WelriVik.Screens
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DriveEditParameters : BackButtonInterceptedContentPage
    {
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        private bool _triggerCollector;
        private readonly DriveDetails _drive;
        /// <summary>
        /// Set only after a successful write (online or offline); SetGuiValues then propagates the
        /// change once and clears it, so later plain reads do not propagate again.
        /// </summary>
        private bool _parameterChanged;
        private readonly bool _isOffline;

        private DriveEditParametersCS EditParametersCS;

        /// <summary>
        /// Token passed to every UpdateParameter call; cancelled when the page is left or a
        /// connection is lost, and replaced in OnAppearing because a cancelled source cannot be
        /// reused.
        /// </summary>
        private CancellationTokenSource cts;

        /// <summary>
        /// True while an edit is in progress, so a drive-lost event raised during the prompt,
        /// unlock or write does not cancel updates or leave the page.
        /// </summary>
        private bool _ignoreDriveCommsLost;

        /// <summary>
        /// Last lock state shown in WarningLabel; starts true, so the first lock event reporting an
        /// unlocked stick switches the label to the general warning.
        /// </summary>
        private bool _isLockStatus = true;
        /// <summary>
        /// Counts error alerts from HandleErrorReply; it is only incremented, so at most two such
        /// alerts appear for the lifetime of this page instance.
        /// </summary>
        private int _errorCount = 0;
        private bool _isUndoingUserEdit;
        private bool _isFirstRun = true;

        //input lock stops button mashing
        private bool _lockInputs = false;

        internal DriveEditParameters(WelriVik.Parameter.Parameter currentParameter, DriveDetails drive, bool isOffline)
        {
            NavigationPage.SetBackButtonTitle(this, Resource.generic_back);
            _isOffline = isOffline;
            _drive = drive;

            // The helper is built before InitializeComponent and SetupGui because both read
            // CurrentParameter through it; the handlers are attached before OnAppearing starts the
            // first update.
            EditParametersCS = new DriveEditParametersCS(drive, currentParameter, isOffline, this);
            EditParametersCS.OnLogParameterRead += EditParametersCS_OnLogParameterRead;
            EditParametersCS.OnParameterRead += EditParametersCS_OnParameterRead;

            cts = new CancellationTokenSource();

            Title = currentParameter.DisplayValue_ParameterNumber;
            // SetupGui must follow InitializeComponent because it writes to the XAML-named
            // controls.
            InitializeComponent();
            SetupGui();

            if (EnableBackButtonOverride)
            {
                CustomBackButtonAction = new System.Action(async () =>
                {
                    await Navigation.PopAsync(true);
                }); ;
            }
            // SetupGui has already set the general warning text; a locked smart stick replaces it
            // here, and later lock changes arrive through UpdateLocked.
            if (App.CommsConnection is OptistickSmart os)
            {
                if (os.IsLocked)
                {
                    WarningLabel.Text = string.Format(Resource.editParameter_opstickMustBeUnlocked, BrandingStrings.OptistickSmartName_short);
                }

                os.UpdateLocked += OptiStickStatusData_Update_Locked;
            }
            Logger.Info("View " + EditParametersCS.CurrentParameter.DisplayValue_ParameterNumber + " for drive " + _drive.DriveTypeName);
        }

        private void EditParametersCS_OnParameterRead(OptiBusMessage message)
        {
            if (message is OptiBus_Get_ParameterMessageReply paramMsg)
            {
                // Two reply layouts are accepted: on an Edrive with a non-zero group, Index1
                // carries the parameter number alone; otherwise Index1 must be the group and
                // Index2 the parameter number. Replies for any other parameter are ignored.
                bool eDriveMatch = paramMsg.Index1 == EditParametersCS.CurrentParameter.ParameterNumber && _drive.DriveType == DriveTypeEnum.Edrive &&
                                (EditParametersCS.CurrentParameter.GroupNumber != 0);
                bool groupMatch = paramMsg.Index1 == EditParametersCS.CurrentParameter.GroupNumber && paramMsg.Index2 == EditParametersCS.CurrentParameter.ParameterNumber;
               
                if (eDriveMatch || groupMatch)
                {
                    
                    // For a composite parameter only the current value of sub-index 0 is stored;
                    // limits, boundary and symbol are not taken from this reply.
                    if (EditParametersCS.CurrentParameter.CompositeParam != null)
                    {
                        EditParametersCS.CurrentParameter.CompositeParam.SetInternalCurrent(0, paramMsg.ParameterValue);

                    }
                    else
                    {
                        EditParametersCS.CurrentParameter.SetInternalCurrent(0, paramMsg.ParameterValue);
                        // PLC parameters keep their own limits, boundary and symbol; only non-PLC
                        // parameters take these from the reply.
                        if (!EditParametersCS.CurrentParameter.IsPLC)
                        {
                            EditParametersCS.CurrentParameter.SetInternalMax(0, paramMsg.UpperLimit);
                            EditParametersCS.CurrentParameter.SetInternalMin(0, paramMsg.LowerLimit);
                            EditParametersCS.CurrentParameter.SetInternalBoundary(0, paramMsg.getBoundary);
                            EditParametersCS.CurrentParameter.SetInternalSymbol(0, paramMsg.getDisplaySymbol);
                        }
                    }

                    // SetGuiValues writes to controls, so it is posted to the main thread instead
                    // of being run on the thread that raised the event.
                    Device.BeginInvokeOnMainThread(SetGuiValues);
                }
            }
            else if (message is OptiBusErrorMessageReply errMsg)
            {
                HandleErrorReply(errMsg);
            }
            else if (message is OptiBusParameterBulkReadMessageReply bulkReadMsg)
            {
                // Each bulk reply carries one block of eight values. For example, GetIndex 3
                // covers indices 24 to 31, so a BulkTransferIndex of 27 is read from slot 27 % 8 =
                // 3.
                int blockStartIndex = bulkReadMsg.GetIndex() * 8;
                int blockEndIndex = blockStartIndex + 8;

                int wantedIndex = EditParametersCS.CurrentParameter.BulkTransferIndex;

                if (wantedIndex >= blockStartIndex && wantedIndex < blockEndIndex)
                {
                    int val = bulkReadMsg.GetParameterValue(wantedIndex % 8);
                    EditParametersCS.CurrentParameter.SetInternalCurrent(0, val);
                }

                // Posted for every bulk reply, including blocks that do not contain this
                // parameter, in which case the display is redrawn with unchanged values.
                Device.BeginInvokeOnMainThread(SetGuiValues);
            }
        }

        private void EditParametersCS_OnLogParameterRead(List<OptiBusMessage> messageList, bool isAllReceived)
        {
            // An incomplete batch is not processed; another read is requested with the current
            // token and the next batch is awaited.
            if (!isAllReceived)
            {
                EditParametersCS.UpdateParameter(cts.Token);
                return;
            }
            foreach (OptiBusMessage message in messageList)
            {
                if (message is OptiBus_Get_ParameterMessageReply paramMsg)
                {
                    bool eDriveMatch = paramMsg.Index1 == EditParametersCS.CurrentParameter.ParameterNumber && _drive.DriveType == DriveTypeEnum.Edrive &&
                                (EditParametersCS.CurrentParameter.GroupNumber != 0);
                    bool groupMatch = paramMsg.Index1 == EditParametersCS.CurrentParameter.GroupNumber && paramMsg.Index2 == EditParametersCS.CurrentParameter.ParameterNumber;

                    if (eDriveMatch || groupMatch)
                    {
                        if (EditParametersCS.CurrentParameter.CompositeParam != null)
                        {
                            // Unlike the single-reply handler, Index3 selects the sub-parameter,
                            // so a batch with several replies fills each sub-value at its own
                            // position.
                            EditParametersCS.CurrentParameter.CompositeParam.SetInternalCurrent(paramMsg.Index3, paramMsg.ParameterValue);
                        }
                        else
                        {
                            // This path stores limits, boundary and symbol for every non-composite
                            // parameter, with no IsPLC check.
                            EditParametersCS.CurrentParameter.SetInternalCurrent(paramMsg.Index3, paramMsg.ParameterValue);
                            EditParametersCS.CurrentParameter.SetInternalMax(paramMsg.Index3, paramMsg.UpperLimit);
                            EditParametersCS.CurrentParameter.SetInternalMin(paramMsg.Index3, paramMsg.LowerLimit);
                            EditParametersCS.CurrentParameter.SetInternalBoundary(paramMsg.Index3, paramMsg.getBoundary);
                            EditParametersCS.CurrentParameter.SetInternalSymbol(paramMsg.Index3, paramMsg.getDisplaySymbol);
                        }

                        SetGuiValues();
                    }
                    else
                    {
                        // Each non-matching reply, and each error reply below, issues another read
                        // request, so one batch can start several requests.
                        EditParametersCS.UpdateParameter(cts.Token);
                    }
                }
                else if (message is OptiBusErrorMessageReply errMsg)
                {
                    EditParametersCS.UpdateParameter(cts.Token);
                    HandleErrorReply(errMsg);
                }
            }
        }

        private void OptiStickStatusData_Update_Locked(object sender, EventArgs e)
        {
            // The page only reacts while the connection is a smart stick; any other connection
            // type leaves the label untouched.
            OptistickSmart optistick = App.CommsConnection as OptistickSmart;

            if (optistick == null)
            {
                return;
            }

            // The label is rewritten only when the lock state differs from the one last shown;
            // _isLockStatus is updated on the main thread together with the text.
            if(_isLockStatus != optistick.IsLocked) //status has changed
            { 
                Device.BeginInvokeOnMainThread(() =>
                {
                    WarningLabel.Text = optistick.IsLocked ? 
                        string.Format(Resource.editParameter_opstickMustBeUnlocked, BrandingStrings.OptistickSmartName_short) :
                        Resource.Generic_editingParametersWarning;
                    _isLockStatus = optistick.IsLocked;
                });
                
            }

        }

        private void App_ConnectionToStickLost(object sender, EventArgs e)
        {
            // Updates are cancelled before the lost-connection handling is queued, so no further
            // reads run against the dropped stick.
            cts.Cancel();
            Device.BeginInvokeOnMainThread(async () => { await App.HandleConnectionLost(this); });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // These subscriptions are removed again in OnDisappearing, so each appearance adds
            // exactly one handler of each kind.
            App.OnConnectionToDriveLost += App_OnConnectionToDriveLost;
            App.OnConnectionToStickLost += App_ConnectionToStickLost;

            DriveHeaderControl.InitialiseActionListeners();
            // After the page has been left, cts is cancelled; a fresh source is needed or
            // UpdateParameter would stop immediately.
            if (cts.IsCancellationRequested)
            {
                cts = new CancellationTokenSource();
            }
            EditParametersCS.UpdateParameter(cts.Token);
        }

        private void App_OnConnectionToDriveLost(object sender, EventArgs e)
        {
            // While the user is editing, drive-lost events are dropped entirely;
            // ParamOverviewControl_Tapped clears the flag when the edit ends.
            if (_ignoreDriveCommsLost)
            {
                return;
            }
            cts.Cancel();
            Device.BeginInvokeOnMainThread(async () => await App.HandleDriveConnectionLost(this));
        }

        private void HandleErrorReply(OptiBusErrorMessageReply errorMsg)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // Only the listed error codes produce an alert; every other code is ignored here.
                switch (errorMsg.ErrorCode)
                {
                    case 0x05://OUT_OF_RANGE
                    case 0x08://DRIVE_PARAM_READ_ONLY
                    case 0x09://ERROR_PASSWORD
                    case 0x0A://LANGUAGE_FILE_UPDATED
                    case 0x0B://IPSERSTU_ERROR_CAN_NOT_ACCESS
                    case 0x0E://SER_CONTR_TIMING
                    case 0x12://ERROR_NOT_ACCEPTED_IN_CURRENT_STATE
                    case 0x13://ERROR_NOT_ACCEPTED_IN_DRIVE_STATE
                    case 0xFB://PARAMETERE_NOT_WRITEABLE_DRIVE_ENABLED
                    case 0xFC://DUPLICATE_VALUES_FOR_DRIVE_ADDRESS_NOT_ALLOWED
                    case 0xFD://VALUE_NOT_ALLOWED_BECAUSE_LEADING_BIT_MISSING
                        // An alert also needs a non-empty message, and the count stops further
                        // alerts after the second.
                        if (errorMsg.ErrorMessage != "" && _errorCount < 2)
                        {
                            _errorCount++;
                            await DisplayAlert(Resource.Generic_ErrorString.ToUpper(), errorMsg.ErrorMessage, Resource.Generic_OkString);
                        }
                        break;
                }

            });
        }

        private bool BackButtonPressed()
        {
            // The return value of the base call is discarded; this method always returns true
            // after cancelling updates.
            base.OnBackButtonPressed();

            _triggerCollector = false;
            cts.Cancel();
            return true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Leaving the page by any route runs this, so updates are cancelled whenever the page
            // disappears.
            BackButtonPressed();

            if (_triggerCollector)
            {
                BindingContext = null;
                Content = null;
            }

            App.OnConnectionToStickLost -= App_ConnectionToStickLost;
            App.OnConnectionToDriveLost -= App_OnConnectionToDriveLost;
            DriveHeaderControl.DeinitialiseActionListeners();
        }

        public void SetGuiValues()
        {
            // For an address parameter the drive header is rebuilt on every value refresh, not
            // only once in SetupGui.
            if (EditParametersCS.CurrentParameter.IsAddressParameter)
            {
                DriveHeaderControl.SetupDriveHeader(_drive, App.CommsConnection);
            }

            RangeMin.Text = EditParametersCS.CurrentParameter.DisplayValue_Min;
            RangeMax.Text = EditParametersCS.CurrentParameter.DisplayValue_Max;
            RangeDefault.Text = EditParametersCS.CurrentParameter.DisplayValue_DDF_Default;
            if (_drive.HasUserDefaultValues)
            {
                RangeUserDefault.Text = EditParametersCS.CurrentParameter.DisplayValue_User_Default;
            }

            ParameterValueLabel.Text = EditParametersCS.CurrentParameter.DisplayValue_current;
            Color c = EditParametersCS.CurrentParameter.FontColour;
            // Only the two list-view colours that mark a value differing from the default or user
            // default are kept; any other colour becomes the standard dark text colour. This means
            // the marker colours show here as they do in the list.
            if (c != App.ListViewColour.NotDefault && c != App.ListViewColour.NotUserDefault)
            {
                c = App.CompanyColour.DarkOnLight.Text;
            }
            ParameterValueLabel.TextColor = c;

            if (_parameterChanged)
            {
                // The list page is asked to rebuild fully when the change can affect other
                // parameters (a non-empty propagation definition) or which groups are visible.
                DriveParameterListView.ForceListRefresh = !string.IsNullOrEmpty(EditParametersCS.CurrentParameter.PropagationDefinition) ||
                    EditParametersCS.CurrentParameter.AffectsGroupVisability;

                EditParametersCS.CurrentParameter.PropagateParameter();
                _parameterChanged = false;
            }
        }

        private void SetupGui()
        {
            TapGestureRecognizer tapgr = new TapGestureRecognizer();
            // Taps on the value area are the only way to start an edit from this page.
            tapgr.Tapped += ParamOverviewControl_Tapped;
            ParameterValues.GestureRecognizers.Add(tapgr);
            
            // Cases are tested in order, so the read-only guards must stay above the plain
            // ListParameter and RangeParameter cases. Any other parameter type gets no
            // type-specific layout unless it is read-only.
            switch (EditParametersCS.CurrentParameter)
            {
                case ListParameter _ when EditParametersCS.CurrentParameter.IsReadOnly:
                    SetupGui_readOnly();
                    break;

                case ListParameter _:
                    SetupGui_List();
                    break;

                case RangeParameter _ when EditParametersCS.CurrentParameter.IsReadOnly:
                    SetupGui_readOnly();
                    break;

                case RangeParameter _:
                    SetupGui_Range();
                    break;

                default:
                    if (EditParametersCS.CurrentParameter.IsReadOnly)
                    {
                        SetupGui_readOnly();
                    }
                    break;
            }

            // A PLC parameter whose owning group does not show defaults hides the default row;
            // SetupGui_readOnly may already have hidden it.
            if (!EditParametersCS.CurrentParameter.OwningGroup.showDefault && EditParametersCS.CurrentParameter.IsPLC)
            {
                RangeDefaultLabel.IsVisible = false;
                RangeDefault.IsVisible = false;
            }

            ParameterNumber.Text = EditParametersCS.CurrentParameter.DisplayValue_ParameterNumber;
            ParameterDescShort.Text = EditParametersCS.CurrentParameter.ShortDescription;
            RangeMinLabel.Text = Resource.Parameter_Label_minimumLimit; 
            RangeMaxLabel.Text = Resource.Parameter_Label_maximumLimit; 
            RangeDefaultLabel.Text = Resource.Parameter_Label_default; 
            RangeUserDefaultLabel.Text = Resource.Parameter_Label_User_default; 
            LongDescLabel.Text = EditParametersCS.CurrentParameter.LongDescription;
            // Read-only parameters show the long description inline because their value cannot be
            // tapped for editing.
            LongDescLabel.IsVisible = EditParametersCS.CurrentParameter.IsReadOnly;

            ParameterValueLabel.Text = EditParametersCS.CurrentParameter.DisplayValue_current;

            DriveHeaderControl.SetupDriveHeader(_drive, App.CommsConnection);

            BackgroundColor = App.ListViewColour.BorderColor;
            // The warning is shown only when a value can actually be written to a connected drive.
            WarningLabel.IsVisible = !_isOffline && !EditParametersCS.CurrentParameter.IsReadOnly;
            WarningLabel.Text = Resource.Generic_editingParametersWarning;

            ToolBarButtonLongDesc.IconImageSource = "info_color.png";
            SetGuiValues();
        }

        private void HasUserDefault()
        {
            // Kept in step with SetGuiValues, which fills the user default text under the same
            // HasUserDefaultValues check.
            RangeUserDefaultLabel.IsVisible = _drive.HasUserDefaultValues;
            RangeUserDefault.IsVisible = _drive.HasUserDefaultValues;
        }

        private void SetupGui_readOnly()
        {
            RangeMinLabel.IsVisible = false;
            RangeMaxLabel.IsVisible = false;

            RangeMin.IsVisible = false;
            RangeMax.IsVisible = false;
            RangeDefault.IsVisible = false;
            RangeDefaultLabel.IsVisible = false;

            ParameterInfo.IsVisible = false;

            // Parameters with more than one sub-value get a smaller font; range parameters with a
            // display format are also left-aligned.
            if(EditParametersCS.CurrentParameter.SubParametersCount > 1)
            {
                //Composite params show display format as text followed by value (which is not editable)
                if((EditParametersCS.CurrentParameter as RangeParameter)?.DisplayFormat != null)
                {
                    ParameterValueLabel.HorizontalTextAlignment = TextAlignment.Start;

                }

                ParameterValueLabel.FontSize = 20;
            }
        }

        private void SetupGui_Range()
        {
            ParameterInfo.IsVisible = true;

            HasUserDefault();
        }

        private void SetupGui_List()
        {
            ParameterInfo.IsVisible = true;

            // List parameters hide the minimum and maximum rows; the default rows stay visible.
            RangeMinLabel.IsVisible = false;
            RangeMaxLabel.IsVisible = false;

            RangeMin.IsVisible = false;
            RangeMax.IsVisible = false;

            HasUserDefault();

        }

        private async void ParamOverviewControl_Tapped(object sender, EventArgs e)
        {
            if (_lockInputs)
            {
                return;
            }

            // The lock is taken before the first await, so taps arriving while this handler waits
            // on the prompt or the drive return at once.
            _lockInputs = true;

            if (EditParametersCS.CurrentParameter.IsReadOnly)
            {
                _lockInputs = false;
                return;
            }

            Logger.Info("Change parameter " + EditParametersCS.CurrentParameter.DisplayValue_ParameterNumber +" value request");
            _ignoreDriveCommsLost = true;

            EditParametersCS.pauseUpdates = true;
            // Polls every 50 ms until the helper reports it has stopped reading, so background
            // reads cannot run alongside the write or overwrite the value. There is no timeout.
            while (!EditParametersCS.IsPaused)
            {
                await Task.Delay(50);
            }

            if (!_isOffline)
            {
                if (App.CommsConnection is OptistickSmart os)
                {
                    Logger.Info("Request Optistick unlock");
                    // The unlock request runs first; the IsLocked check below then decides whether
                    // editing can go ahead.
                    await os.RemoteUnlock(this, OptistickSmartRemoteUnLock.UnLock);
                }
            }

            //Inform user optistick must be unlocked if its locked
            if (!_isOffline && ((App.CommsConnection is OptistickSmart) && ((OptistickSmart)App.CommsConnection).IsLocked))
            {
                Logger.Warn("Optistick must be unlocked to edit parameters");
                await DisplayAlert(Resource.Generic_ErrorString.ToUpper(), string.Format(Resource.Generic_OptiStickMustBeUnlocked, BrandingStrings.OptistickSmartName_short), Resource.Generic_OkString);
            }
            //Inform user parameter can only be changed in bulk (if its connected, offline is always bulk)
            else if (!_isOffline && EditParametersCS.CurrentParameter.IsBulkOnlyTransfer)
            {
                Logger.Warn("Parameter can only be changed as part of full parameter set");
                await DisplayAlert(Resource.Generic_ErrorString.ToUpper(), Resource.CannotChangeInConnectModeBulk, Resource.Generic_OkString);
            }
            else if (EditParametersCS.CurrentParameter is ListParameter)
            {
                //Handle changing list parameters
                await Handle_List_ParamChange();
            }
            else if (EditParametersCS.CurrentParameter is RangeParameter)
            {
                //Handle changing range Parameters
                 await Handle_Range_ParamChange();
            }
            
            // Reached after every branch, including the alert branches, so updates resume and the
            // input lock is released.
            EditParametersCS.pauseUpdates = false;
            _ignoreDriveCommsLost = false;
            _lockInputs = false;
        }

        private async Task Handle_Range_ParamChange()
        {
            Logger.Info("Change range parameter request");

            // The prompt is pre-filled with the current value without its unit; a max length of -1
            // leaves the input unlimited. If the user cancels, the result is null, which
            // WriteValueToDrive ignores.
            string changeParameterValue = await DisplayPromptAsync(EditParametersCS.CurrentParameter.ShortDescription, "", Resource.generic_changeParameter, Resource.Generic_CancelString, EditParametersCS.CurrentParameter.DisplayValue_current_NoUnit, -1, App.SelectNumericKeyboard(), EditParametersCS.CurrentParameter.DisplayValue_current_NoUnit);

            await WriteValueToDrive(changeParameterValue);
        }

        private async Task Handle_List_ParamChange()
        {
            // Choices come from the list parameter's options. Cancel returns the cancel text,
            // which is caught here; other dismissals are left to the empty check in
            // WriteValueToDrive.
            string changeParameterValue = await DisplayActionSheet(EditParametersCS.CurrentParameter.ShortDescription, Resource.Generic_CancelString, null, (EditParametersCS.CurrentParameter as ListParameter)?.GetOptionList().ToArray());

            if (changeParameterValue == Resource.Generic_CancelString)
            {
                Logger.Warn("User cancelled");
                return;
            }
            await WriteValueToDrive(changeParameterValue);
        }

        private async Task WriteValueToDrive(string changeParameterValue)
        {
            // Null or empty input, which includes a cancelled prompt, ends the write without
            // contacting the drive.
            if (string.IsNullOrEmpty(changeParameterValue))
            {
                Logger.Warn("Invalid value, value was not written to drive");
                return;
            }

            WriteResult result = await EditParametersCS.WriteParameterValue(changeParameterValue);

            switch (result.StatusEnum)
            {
                case WriteStatusEnum.NoError:
                    _parameterChanged = true;
                    Logger.Info("Parameter value changed");
                    TrackParameterChange();
                    // Setting _parameterChanged before the redraw makes SetGuiValues propagate the
                    // new value and clear the flag.
                    Device.BeginInvokeOnMainThread(SetGuiValues);
                    break;
                case WriteStatusEnum.OptistickLocked:
                    Logger.Warn("Optistick is locked, cannot write");
                    await DisplayAlert(Resource.Generic_ErrorString.ToUpper(), string.Format(Resource.Generic_OptiStickMustBeUnlocked, BrandingStrings.OptistickSmartName_short), Resource.Generic_OkString);
                    break;
                case WriteStatusEnum.AddressAlreadyInUse:
                    Logger.Warn("Drive address already in use");
                    await DisplayAlert(Resource.Generic_ErrorString.ToUpper(), Resource.Generic_AddressAlreadyUsed, Resource.Generic_OkString);
                    break;
                case WriteStatusEnum.InvalidAddress:
                    Logger.Warn("Invalid address");
                    await DisplayAlert(Resource.Generic_ErrorString, Resource.ConnectToDrive_driveAddress0Error, Resource.Generic_OkString);
                    break;
                case WriteStatusEnum.OutOfRange:
                    Logger.Warn("Value out of range");
                    await DisplayAlert(Resource.Generic_ErrorString.ToUpper(), Resource.DriveParameter_ValueOutOfRange, Resource.Generic_OkString);
                    break;
                // OtherError shows an alert only when the result carries an error message; without
                // one it falls through to the default branch and is only logged.
                case WriteStatusEnum.OtherError when result.ErrorMessage != null:
                    Logger.Warn("Could not change parameter value " + result.ErrorMessage.ErrorMessage);
                    await DisplayAlert(Resource.Generic_ErrorString.ToUpper(), result.ErrorMessage.ErrorMessage, Resource.Generic_OkString);
                    break;
                case WriteStatusEnum.Offline:
                    _parameterChanged = true;
                    Logger.Info("Parameter value changed (offline)");
                    TrackParameterChange();
                    // For an offline write SetGuiValues runs directly, not posted to the main
                    // thread, and propagates the change through _parameterChanged.
                    SetGuiValues();
                    break;
                case WriteStatusEnum.UserCancelled:
                default:
                    Logger.Warn("Could not change parameter, user cancelled?");
                    break;
            }
        }

        private void TrackParameterChange()
        {
            // Null drive type names or parameter numbers are sent as empty strings, so both
            // dictionary keys always have a value.
            Analytics.TrackEvent("Parameter value changed", new Dictionary<string, string>
            {
                {"Drive Type", _drive.DriveTypeName ?? ""},
                {"Parameter", EditParametersCS.CurrentParameter.DisplayValue_ParameterNumber ?? ""}
            });
        }

        private void UndoChanges(OptiBusErrorMessageReply error)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (_isUndoingUserEdit)
                {
                    await DisplayAlert(Resource.Generic_ErrorString.ToUpper(), error.ErrorMessage, Resource.Generic_OkString);
                    _isUndoingUserEdit = false;
                }
                else if (!_isFirstRun)
                {
                    _isUndoingUserEdit = true;
                }
                else
                {
                    _isFirstRun = false;
                }
            });
        }

        private void ToolBarButton_LongDesc_Clicked(object sender, System.EventArgs e)
        {
            string log = "Show parameter descriptions for " + EditParametersCS.CurrentParameter.DisplayValue_ParameterNumber + " for drive " + _drive.DriveTypeName;
            Logger.Info(log);
            Analytics.TrackEvent("Show parameter description");
            // The dialog appears only when both descriptions are non-empty; it is not awaited, so
            // the handler returns while the alert is still open.
            if (!string.IsNullOrEmpty(EditParametersCS.CurrentParameter.ShortDescription) && !string.IsNullOrEmpty(EditParametersCS.CurrentParameter.LongDescription))
            {
                DisplayAlert(EditParametersCS.CurrentParameter.ShortDescription.ToUpper(), EditParametersCS.CurrentParameter.LongDescription, Resource.Generic_OkString);
            }


        }
    }
}
