/*
 * Shows one drive parameter and lets the user change it, reading and writing its value over the
 * Bluetooth bus link held by App.BTComms, or only in memory when the page is offline. The
 * constructor raises Appeared itself, so SetupGui and the first read run once, when the page is
 * built. A parameter with more than one sub-value is read once as a batch behind a progress
 * dialog; a single value is read and then polled by a background loop. Tapping the value area
 * stops the loop, opens a list picker or a numeric prompt, writes the new value, reads it back,
 * redraws and then starts a fresh loop. The flags UpdateParameter, IgnoreDriveCommsLost,
 * lockInputs and parameterChanged are what connect these paths.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelriVik
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DriveEditParameters : BackButtonInterceptedContentPage
    {
        /// <summary>
        /// Builds every read, write and ID handshake message this page sends; each message takes
        /// the drive's current Address, so messages built before an address change keep the old
        /// address.
        /// </summary>
        private OptiBusMessageBuilder builder = new OptiBusMessageBuilder();
        /// <summary>
        /// Converts an internal integer value into the byte array that a write message carries.
        /// </summary>
        private Parameter_Helper ParamHelper = new Parameter_Helper();
        bool TriggerCollector;
        DriveDetails drive;
        Parameter CurrentParameter;
        private BTDevice device;
        /// <summary>
        /// Last lock state this page acted on. It starts as true, and the constructor sets the
        /// warning text from the real state, so the first Update_Locked event redraws only if the
        /// state differs from this cached value.
        /// </summary>
        private bool IsLockStatus = true;
        /// <summary>
        /// Set after a change has been written and read back, or applied offline. The next
        /// SetGuiValues call consumes it to propagate the change exactly once.
        /// </summary>
        private bool parameterChanged;
        /// <summary>
        /// Polling task for single-value parameters. It is created cold, so it must be started, and
        /// each restart needs a new one because a Task can be started only once.
        /// </summary>
        private Task updateParameters_Task;
        bool isOffline;
        List<OptiBusMessage> MessageQueue = new List<OptiBusMessage>();
        /// <summary>
        /// Private event that the constructor both subscribes to and raises, so the setup handler
        /// runs once per page instance and not on each OnAppearing.
        /// </summary>
        private event EventHandler Appeared;
        /// <summary>
        /// Keeps the polling loop running. It is cleared by connection loss, the back button and
        /// the start of an edit, and set again when an edit finishes.
        /// </summary>
        bool UpdateParameter = true;
        /// <summary>
        /// Set while an edit is in progress so that a drive connection loss reported during the
        /// write and handshake exchange does not start the connection-lost handling.
        /// </summary>
        bool IgnoreDriveCommsLost = false;
        /// <summary>
        /// Read request the polling loop resends. It is rebuilt whenever the drive address changes
        /// so that polling follows the drive to its new address.
        /// </summary>
        OptiBusMessage ReadParameter;
        private DDF_functions ddf_function = new DDF_functions();
        /// <summary>
        /// Counts error alerts shown by the read paths. It is shared by the batch read and the
        /// polling read, so the page shows at most two such alerts in its lifetime.
        /// </summary>
        private int ErrorCount;
        /// <summary>
        /// Together with isFirstRun, this is the small state machine that UndoChanges steps through
        /// on each failed write.
        /// </summary>
        bool isUndoingUserEdit;
        private bool isFirstRun = true;

        /// <summary>
        /// Fills the title, header and warning label before the first read. The warning is shown
        /// only for an online, writable parameter, and its text depends on whether the stick is
        /// locked at this moment. The last step raises Appeared, which starts SetupGui and the
        /// first read without waiting for them.
        /// </summary>
        public DriveEditParameters(Parameter CurrentParameter, DriveDetails drive, BTDevice device, int groupIndex, bool isOffline)
        {
            NavigationPage.SetBackButtonTitle(this, WelriVik.Globalisation.Resource.generic_back);
            this.CurrentParameter = CurrentParameter;
            Title = CurrentParameter.DisplayValue_ParameterNumber;
            InitializeComponent();
            this.device = device;
            driveHeaderControl.SetupDriveHeader(drive, device);
            this.isOffline = isOffline;
            this.drive = drive;

            BackgroundColor = App.CompanyColour.LightOnDark.BackGround;
            WarningLabel.IsVisible = (!isOffline && !CurrentParameter.isReadOnly);
            if (App.OptiStickStatusData.Locked)
            {
                WarningLabel.Text = WelriVik.Globalisation.Resource.editParameter_opstickMustBeUnlocked;
            }
            else
            {
                WarningLabel.Text = WelriVik.Globalisation.Resource.Generic_editingParametersWarning;
            }
            // Subscribed here, once per page, while the connection-lost handlers are added and
            // removed with each appearance.
            App.OptiStickStatusData.Update_Locked += OptiStickStatusData_Update_Locked;
            toolBarButton_LongDesc.Icon = "info_color.png";
            Appeared += DriveEditParameters_Appeared;
            Appeared(this, new EventArgs());
        }

        /// <summary>
        /// Switches the warning text when the stick lock state changes. Events that report the
        /// state already shown are ignored by comparing against IsLockStatus. The label and the
        /// cache are updated on the main thread, because the event may arrive on another thread.
        /// </summary>
        private void OptiStickStatusData_Update_Locked(object sender, EventArgs e)
        {
            if (IsLockStatus != App.OptiStickStatusData.Locked)
            {
                Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                {
                    if (App.OptiStickStatusData.Locked)
                    {
                        WarningLabel.Text = WelriVik.Globalisation.Resource.editParameter_opstickMustBeUnlocked;
                    }
                    else
                    {
                        WarningLabel.Text = WelriVik.Globalisation.Resource.Generic_editingParametersWarning;
                    }
                    IsLockStatus = App.OptiStickStatusData.Locked;              
                });
            }
        }

        /// <summary>
        /// Stopping the polling loop first means no further reads are queued against the lost link;
        /// the page is then handed to App.HandleConnectionLost on the main thread.
        /// </summary>
        private void App_ConnectionToStickLost(object sender, EventArgs e)
        {
            UpdateParameter = false;
            Device.BeginInvokeOnMainThread(async () =>
            {
                await App.HandleConnectionLost(this);
            });
        }

        /// <summary>
        /// Connection handlers are added on every appearance and removed in OnDisappearing.
        /// </summary>
        protected override void OnAppearing()
        {
            base.OnAppearing();
            App.OnConnectionToDriveLost += App_OnConnectionToDriveLost;
            App.OnConnectionToStickLost += App_ConnectionToStickLost;
            driveHeaderControl.InitialiseActionListeners();
        }

        /// <summary>
        /// Handled the same way as loss of the stick, except that it is skipped while
        /// IgnoreDriveCommsLost is set during an edit.
        /// </summary>
        private void App_OnConnectionToDriveLost(object sender, EventArgs e)
        {
            if (!IgnoreDriveCommsLost)
            {
                UpdateParameter = false;
                Device.BeginInvokeOnMainThread(async () =>
                {
                    await App.HandleDriveConnectionLost(this);
                });
            }
        }       

        /// <summary>
        /// The 150 ms pause comes after SetupGui and before the first bus read. The handler is
        /// async void, so the constructor returns before the read starts.
        /// </summary>
        private async void DriveEditParameters_Appeared(object sender, EventArgs e)
        {
            SetupGui();
            await Task.Delay(150);
            InitialiseParameterValues();
        }

        /// <summary>
        /// Chooses how values are loaded. Offline pages only draw what the Parameter object already
        /// holds. Parameters with more than one sub-value are read once in a batch and get no
        /// polling task. Single values get a read request, one immediate read, and then the started
        /// polling loop.
        /// </summary>
        private async void InitialiseParameterValues()
        {
            if (!isOffline)
            {
                if (CurrentParameter.SubParametersCount > 1)
                {
                    await GetLogParameterValues();
                }
                else
                {
                    // Addressing rule used throughout the page. For an Edrive parameter with a
                    // nonzero group, the parameter number goes in the first index and the second
                    // is 0; otherwise the group and parameter number fill the two indices. For
                    // example, group 3 parameter 7 is read as (7, 0) on an Edrive and as (3, 7) on
                    // other drives.
                    if (drive.DriveType == DriveTypeEnum.Edrive && CurrentParameter.GroupNumber != 0)
                    {
                        ReadParameter = builder.ReadParameterValue(drive.Address, CurrentParameter.parameterNumber, 0, 0);
                    }
                    else
                    {
                        ReadParameter = builder.ReadParameterValue(drive.Address, CurrentParameter.GroupNumber, CurrentParameter.parameterNumber, 0);
                    }
                    await GetParameterValues();
                    CreateUpdateParameterTask();
                    updateParameters_Task.Start();
                }
            }
            else
            {
                SetGuiValues();
            }

        }

        /// <summary>
        /// Reads every sub-value in one list exchange and stores each reply under its third index.
        /// An attempt is retried when the reply count differs from SubParametersCount, when any
        /// reply names another parameter, or when any reply is an error. At most three attempts are
        /// made, with count running 0, 1 and 2. The dialog is disposed and the GUI redrawn whatever
        /// the outcome.
        /// </summary>
        private async Task GetLogParameterValues()
        {
            bool Retry = false;
            int count = 0;
            Acr.UserDialogs.ProgressDialogConfig dialogConfig = new Acr.UserDialogs.ProgressDialogConfig()
            {
                CancelText = Globalisation.Resource.Generic_CancelString
            };
            dialogConfig.SetTitle(WelriVik.Globalisation.Resource.generic_loadingString);
            Acr.UserDialogs.IProgressDialog progress = Acr.UserDialogs.UserDialogs.Instance.Progress(dialogConfig);
            do
            {
                Retry = false;
                List<OptiBusMessage> messages = new List<OptiBusMessage>();
                // One request per sub-index, so the reply with third index i fills slot i of the
                // parameter's value arrays.
                for (int i = 0; i < CurrentParameter.SubParametersCount; i++)
                {
                    OptiBusMessage msg;
                    if (drive.DriveType == DriveTypeEnum.Edrive && CurrentParameter.GroupNumber != 0)
                    {
                        msg = builder.ReadParameterValue(drive.Address, CurrentParameter.parameterNumber, 0, i);
                    }
                    else
                    {
                        msg = builder.ReadParameterValue(drive.Address, CurrentParameter.GroupNumber, CurrentParameter.parameterNumber, i);
                    }
                    messages.Add(msg);
                }
                List<OptiBusMessage> m = await App.BTComms.SendAndReceiveMessageList(messages, true, true, null);
                if (m.Count == CurrentParameter.SubParametersCount)
                {
                    foreach (OptiBusMessage b in m)
                    {
                        if (b is OptiBus_Get_ParameterMessageReply)
                        {
                            OptiBus_Get_ParameterMessageReply replyMessage = (OptiBus_Get_ParameterMessageReply)b;
                            // A reply matches either under the Edrive form, where the first index
                            // is the parameter number, or under the group and parameter form. Any
                            // other reply is taken to belong to another request and forces a
                            // retry.
                            if ((replyMessage.getIndex1() == CurrentParameter.parameterNumber && drive.DriveType == DriveTypeEnum.Edrive && CurrentParameter.GroupNumber != 0) || (replyMessage.getIndex1() == CurrentParameter.GroupNumber && replyMessage.getIndex2() == CurrentParameter.parameterNumber))
                            {
                                // For a composite parameter only the current value is stored, in
                                // the composite object. Limits, boundary and symbol are stored
                                // only on a plain parameter.
                                if (CurrentParameter.CompositeParam != null)
                                {
                                    CurrentParameter.CompositeParam.setInternalCurrent(replyMessage.getIndex3(), replyMessage.getParameterValue());
                                }
                                else
                                {
                                    CurrentParameter.setInternalCurrent(replyMessage.getIndex3(), replyMessage.getParameterValue());
                                    CurrentParameter.setInternalMax(replyMessage.getIndex3(), replyMessage.getUpperLimit());
                                    CurrentParameter.setInternalMin(replyMessage.getIndex3(), replyMessage.getLowerLimit());
                                    CurrentParameter.setInternalBoundary(replyMessage.getIndex3(), replyMessage.getBoundary());
                                    CurrentParameter.setInternalSymbol(replyMessage.getIndex3(), replyMessage.getDisplaySymbol());
                                }
                            }
                            else
                            {
                                Retry = true;
                            }
                        }
                        else if (b is OptiBusErrorMessageReply)
                        {
                            Retry = true;
                            OptiBusErrorMessageReply errorMsg = (OptiBusErrorMessageReply)b;
                            // The alert is shown on the main thread after the attempt loop has
                            // moved on. Only the listed error codes lead to an alert; any other
                            // code returns from the callback without one.
                            Device.BeginInvokeOnMainThread(async () =>
                            {
                                switch (errorMsg.GetErrorCode())
                                {
                                    case Message_Error.Partial_Tx_timeout_error:
                                        break;
                                    case Message_Error.Message_Checksum_error:
                                        break;
                                    case Message_Error.Message_Over_Rrun_Occurred:
                                        break;
                                    case Message_Error.ID_Handshake_Timeout:
                                        break;
                                    case Message_Error.ID_Handshake_error:
                                        break;
                                    case Message_Error.Service_not_supported:
                                        break;
                                    case Message_Error.Parameter_Value_error:
                                        break;
                                    case Message_Error.PIN_wrong_format_Invalid_or_Truncated_PIN:
                                        break;
                                    case Message_Error.PIN_Failed_max_number_allowed:
                                        break;
                                    case Message_Error.PIN_required:
                                        break;
                                    case Message_Error.Editing_locked:
                                        break;
                                    default:
                                        return;
                                }
                                // An empty error message produces no alert. Once ErrorCount has
                                // reached 2, this branch clears Retry instead of showing another
                                // alert.
                                if(errorMsg.GetErrorMessage() !="")
                                {
                                    if (ErrorCount < 2)
                                    {
                                        await DisplayAlert(WelriVik.Globalisation.Resource.Generic_ErrorString.ToUpper(), errorMsg.GetErrorMessage(), WelriVik.Globalisation.Resource.Generic_OkString);
                                        ErrorCount++;
                                    }
                                    else
                                    {
                                        Retry = false;
                                    }
                                }
                            });
                        }
                    }
                }
                else
                {
                    Retry = true;
                }
                count++;
            } while (Retry && count < 3);
            progress.Dispose();
            SetGuiValues();
        }

        /// <summary>
        /// Sends the current ReadParameter once. A matching reply updates slot 0, and the redraw is
        /// posted to the main thread because this method also runs from the polling loop. A reply
        /// for another parameter is dropped without a retry, and an error reply follows the same
        /// alert rules and shared ErrorCount as the batch read.
        /// </summary>
        private async Task GetParameterValues()
        {
            OptiBusMessage ReceivedValue = await App.BTComms.SendAndReceiveMessage(ReadParameter, 1000);
            if (ReceivedValue is OptiBus_Get_ParameterMessageReply)
            {

                OptiBus_Get_ParameterMessageReply replyMessage = (OptiBus_Get_ParameterMessageReply)ReceivedValue;
                if ((replyMessage.getIndex1() == CurrentParameter.parameterNumber
                    && drive.DriveType == DriveTypeEnum.Edrive && CurrentParameter.GroupNumber != 0)
                    || (replyMessage.getIndex1() == CurrentParameter.GroupNumber && replyMessage.getIndex2() == CurrentParameter.parameterNumber))
                {
                    if (CurrentParameter.CompositeParam != null)
                    {
                        CurrentParameter.CompositeParam.setInternalCurrent(0, replyMessage.getParameterValue());
                    }
                    else
                    {
                        CurrentParameter.setInternalCurrent(0, replyMessage.getParameterValue());
                        // For PLC parameters only the current value is refreshed from the drive.
                        // Their stored limits, boundary and symbol are not overwritten by the
                        // reply.
                        if (!CurrentParameter.isPLC)
                        {
                            CurrentParameter.setInternalMax(0, replyMessage.getUpperLimit());
                            CurrentParameter.setInternalMin(0, replyMessage.getLowerLimit());
                            CurrentParameter.setInternalBoundary(0, replyMessage.getBoundary());
                            CurrentParameter.setInternalSymbol(0, replyMessage.getDisplaySymbol());
                        }
                    }
                    Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                    {
                        SetGuiValues();
                    });
                }
            }
            else if (ReceivedValue is OptiBusErrorMessageReply)
            {
                OptiBusErrorMessageReply errorMsg = (OptiBusErrorMessageReply)ReceivedValue;
                Device.BeginInvokeOnMainThread(async () =>
                {
                    switch (errorMsg.GetErrorCode())
                    {
                        case Message_Error.Partial_Tx_timeout_error:
                            break;
                        case Message_Error.Message_Checksum_error:
                            break;
                        case Message_Error.Message_Over_Rrun_Occurred:
                            break;
                        case Message_Error.ID_Handshake_Timeout:
                            break;
                        case Message_Error.ID_Handshake_error:
                            break;
                        case Message_Error.Service_not_supported:
                            break;
                        case Message_Error.Parameter_Value_error:
                            break;
                        case Message_Error.PIN_wrong_format_Invalid_or_Truncated_PIN:
                            break;
                        case Message_Error.PIN_Failed_max_number_allowed:
                            break;
                        case Message_Error.PIN_required:
                            break;
                        case Message_Error.Editing_locked:
                            break;
                        default:
                            return;
                    }
                    if (errorMsg.GetErrorMessage() != "")
                    {
                        if (ErrorCount < 2)
                        {
                            await DisplayAlert(WelriVik.Globalisation.Resource.Generic_ErrorString.ToUpper(), errorMsg.GetErrorMessage(), WelriVik.Globalisation.Resource.Generic_OkString);
                            ErrorCount++;
                        }
                    }
                });
            }
        }

        /// <summary>
        /// Only creates the loop; the caller must Start it. Each pass waits 120 ms and then does
        /// one read, so the refresh period is 120 ms plus the time the read takes. The loop ends at
        /// the first check after UpdateParameter turns false.
        /// </summary>
        private void CreateUpdateParameterTask()
        {
            updateParameters_Task = new Task(async () =>
            {
                while (UpdateParameter)
                {
                    await Task.Delay(120);
                    await GetParameterValues();
                }
            });
        }


        /// <summary>
        /// Stops polling before the page leaves and returns true, which Xamarin.Forms takes to mean
        /// the back press has been handled.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            base.OnBackButtonPressed();
            TriggerCollector = false;
            UpdateParameter = false;
            if(updateParameters_Task != null)
            {
                if (updateParameters_Task.Status == TaskStatus.Running)
                {
                    updateParameters_Task.Wait();
                }
            }
            return true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            base.OnBackButtonPressed();
            if (TriggerCollector)
            {
                BindingContext = null;
                Content = null;
                GC.Collect();
            }
            // These removals pair with the additions in OnAppearing, so a page that is shown again
            // does not receive each connection event twice.
            App.OnConnectionToStickLost -= App_ConnectionToStickLost;
            App.OnConnectionToDriveLost -= App_OnConnectionToDriveLost;
            driveHeaderControl.DeinitialiseActionListeners();
        }

        /// <summary>
        /// Redraws the values from what the Parameter object holds now, not from any reply message.
        /// The user default is filled only when the drive has user defaults.
        /// </summary>
        public void SetGuiValues()
        {
            driveHeaderControl.SetupDriveHeader(drive, device);
            RangeMin.Text = CurrentParameter.displayValue_Min;
            RangeMax.Text = CurrentParameter.displayValue_Max;
            RangeDefault.Text = CurrentParameter.displayValue_DDF_Default;
            if (drive.HasUserDefaultValues)
            {
                RangeUserDefault.Text = CurrentParameter.displayValue_User_Default;
            }
            ParameterValueLabel.Text = CurrentParameter.displayValue_current;
            Color displayColor = CurrentParameter.FontColour;
            // Only the two list colours that mark a value differing from its default or user
            // default are kept; every other colour is replaced by the normal text colour.
            if (displayColor != App.ListviewColour.NotDefault && displayColor != App.ListviewColour.NotUserDefault)
            {
                displayColor = App.CompanyColour.DarkOnLight.Text;
            }
            ParameterValueLabel.TextColor = displayColor;
            // After a change, the list is asked to refresh only if the parameter has a non-empty
            // propagation definition, and propagateParameter runs once because the flag is cleared
            // right after.
            if (parameterChanged)
            {
                DriveParameterListView.ForceListRefresh = CurrentParameter.propagationDefinition != "" && CurrentParameter.propagationDefinition != null;
                CurrentParameter.propagateParameter();
                parameterChanged = false;
            }
        }

        /// <summary>
        /// Adds the tap handler that opens editing and picks the layout by type. A writable list or
        /// range parameter gets its own layout, a read-only one hides the limits, and any other
        /// writable type keeps the default layout. Adding the gesture here is safe only because
        /// SetupGui runs once per page.
        /// </summary>
        public void SetupGui()
        {
            TapGestureRecognizer tapGesture = new TapGestureRecognizer();
            tapGesture.Tapped += ParamOverviewControl_Tapped;
            ParameterValues.GestureRecognizers.Add(tapGesture);

            if (CurrentParameter is ListParameter && !CurrentParameter.isReadOnly)
            {
                SetupGui_List();
            }
            else if (CurrentParameter is RangeParameter && !CurrentParameter.isReadOnly)
            {
                SetupGui_Range();
            }
            else if (CurrentParameter.isReadOnly)
            {
                SetupGui_readOnly();
            }                      

            // PLC parameters hide their default value when their owning group is set not to show
            // defaults.
            if (!CurrentParameter.OwningGroup.showDefault && CurrentParameter.isPLC)
            {
                RangeDefaultLabel.IsVisible = false;
                RangeDefault.IsVisible = false;
            }

            ParameterNumber.Text = CurrentParameter.DisplayValue_ParameterNumber;
            ParameterDesc_short.Text = CurrentParameter.ShortDescription;
            RangeMinLabel.Text = WelriVik.Globalisation.Resource.Parameter_Label_minimumLimit;
            RangeMaxLabel.Text = WelriVik.Globalisation.Resource.Parameter_Label_maximumLimit;
            RangeDefaultLabel.Text = WelriVik.Globalisation.Resource.Parameter_Label_default;
            RangeUserDefaultLabel.Text = WelriVik.Globalisation.Resource.Parameter_Label_User_default;
            longDescLabel.Text = CurrentParameter.LongDescription;
            // The long description is shown inline only for read-only parameters; writable ones
            // show it through the toolbar button.
            longDescLabel.IsVisible = CurrentParameter.isReadOnly;
        }

        /// <summary>
        /// Shows or hides the user-default row and returns the same flag, so a caller can use the
        /// result or ignore it.
        /// </summary>
        private bool HasUserDefault()
        {
            RangeUserDefaultLabel.IsVisible = drive.HasUserDefaultValues;
            RangeUserDefault.IsVisible = drive.HasUserDefaultValues;
            return drive.HasUserDefaultValues;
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
            // A read-only parameter with several sub-values is shown in a smaller font,
            // left-aligned when the range parameter has a display format.
            if(CurrentParameter.SubParametersCount > 1)
            {
                if ((CurrentParameter as RangeParameter).DisplayFormat != null)
                {
                    ParameterValueLabel.HorizontalTextAlignment = TextAlignment.Start;
                }
                ParameterValueLabel.FontSize = 20;
            }
        }

        private void SetupGui_Range()
        {
            ParameterInfo.IsVisible = true;
            bool ret = HasUserDefault();

        }

        /// <summary>
        /// List values have no numeric range, so the minimum and maximum rows are hidden, but the
        /// default and user-default rows stay.
        /// </summary>
        private void SetupGui_List()
        {
            ParameterInfo.IsVisible = true;
            RangeMinLabel.IsVisible = false;
            RangeMaxLabel.IsVisible = false;
            RangeMin.IsVisible = false;
            RangeMax.IsVisible = false;
            bool ret = HasUserDefault();

        }

        /// <summary>
        /// Blocks re-entry while an edit is open, so repeated taps during dialogs or bus exchanges
        /// are ignored until the handler finishes.
        /// </summary>
        bool lockInputs = false;
        /// <summary>
        /// Runs one complete edit. Writable parameters on a locked stick only get an alert when
        /// online. Otherwise polling is stopped and drive-loss handling suspended for the whole
        /// exchange, then restored afterwards.
        /// </summary>
        private async void ParamOverviewControl_Tapped(object sender, EventArgs e)
        {
            if (lockInputs)
            {
                return;
            }
            lockInputs = true;            
            if (!CurrentParameter.isReadOnly)
            {
                if (App.OptiStickStatusData.Locked && !isOffline)
                {
                    await DisplayAlert(WelriVik.Globalisation.Resource.Generic_ErrorString.ToUpper(), Globalisation.Resource.Generic_OptiStickMustBeUnlocked, Globalisation.Resource.Generic_OkString);
                }
                else
                {
                    IgnoreDriveCommsLost = true;
                    if (!isOffline)
                    {
                        UpdateParameter = false;
                        updateParameters_Task?.Wait();
                    }
                    if (CurrentParameter is ListParameter)
                    {
                        await Handle_List_ParamChange();
                    }
                    else if (CurrentParameter is RangeParameter)
                    {
                        await Handle_Range_ParamChange();
                    }
                    // Polling resumes only where a polling task existed, meaning online
                    // single-value pages. After a 500 ms pause a new task is created, because the
                    // stopped one cannot be started again.
                    if (!isOffline && updateParameters_Task != null)
                    {
                        await Task.Delay(500);
                        UpdateParameter = true;
                        CreateUpdateParameterTask();
                        updateParameters_Task.Start();
                    }
                    IgnoreDriveCommsLost = false;
                }
            }
            lockInputs = false;
        }

        /// <summary>
        /// Asks for a new numeric value and applies it if it is in range. Online, the internal
        /// value is written, read back and the page redrawn. Address parameters add a handshake
        /// check before the write and a move to the new address after it. Offline, only the
        /// in-memory value and the drive address change. A cancelled or empty prompt does nothing.
        /// </summary>
        private async Task Handle_Range_ParamChange()
        {
            String changeParameterValue;
            Acr.UserDialogs.PromptConfig prompConfig = new Acr.UserDialogs.PromptConfig();
            prompConfig.SetCancelText(Globalisation.Resource.Generic_CancelString);
            prompConfig.SetOkText(WelriVik.Globalisation.Resource.generic_changeParameter);
            prompConfig.SetPlaceholder(CurrentParameter.displayValue_current_NoUnit);
            prompConfig.SetMessage("");
            prompConfig.SetTitle(CurrentParameter.ShortDescription);
            prompConfig.SetInputMode(App.SelectNumericKeyboard());
            var promptResult = await Acr.UserDialogs.UserDialogs.Instance.PromptAsync(prompConfig);
            changeParameterValue = promptResult.Text;
            bool changeStatus = promptResult.Ok;
            if (changeStatus)
            {
                bool IsValueInRange = false;
                if (changeParameterValue != "" && changeParameterValue != null)
                {
                    // Before changing a drive's bus address, the target address is probed with an
                    // ID handshake. Only an error reply lets the edit go on; any other result is
                    // taken as another device already using that address, and the method returns
                    // without writing.
                    if (CurrentParameter.isAddressParameter && !isOffline)
                    {
                        int ChangeRequestedAddress = (int)double.Parse(changeParameterValue, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture);
                        OptiBusMessage msg = builder.IDHandshakeMessage(ChangeRequestedAddress, 14, 14, 14);
                        OptiBusMessage reply = await App.BTComms.SendAndReceiveMessage(msg, 1000);
                        if (!(reply is OptiBusErrorMessageReply))
                        {
                            await DisplayAlert(WelriVik.Globalisation.Resource.Generic_ErrorString.ToUpper(), WelriVik.Globalisation.Resource.Generic_AddressAlreadyUsed, WelriVik.Globalisation.Resource.Generic_OkString);
                            return;
                        }
                    }
                    if (CurrentParameter is RangeParameter)
                    {
                        // SetDisplayCurrent parses the text into the parameter and reports whether
                        // it is in range; a composite parameter is then recalculated so its
                        // combined internal value includes the change.
                        IsValueInRange = (CurrentParameter as RangeParameter).SetDisplayCurrent(0, changeParameterValue);
                        if (CurrentParameter.CompositeParam != null)
                        {
                            CurrentParameter.CompositeParam.recalc_CompositeParam();
                        }
                    }
                    if (IsValueInRange)
                    {
                        if (!isOffline)
                        {                            
                            // The bytes come from the internal value after parsing, taken from the
                            // composite when there is one, so the drive receives the raw integer
                            // and not the displayed text.
                            byte[] toBytes = null;
                            if (CurrentParameter.CompositeParam != null)
                            {
                                toBytes = ParamHelper.IntToDataArray(CurrentParameter.CompositeParam.getInternalCurrent(0));
                            }
                            else
                            {
                                toBytes = ParamHelper.IntToDataArray(CurrentParameter.getInternalCurrent(0));
                            }
                            // The write and the read-back run on a worker thread, and each GUI
                            // update inside is posted back to the main thread.
                            await Task.Run(async () =>
                            {
                                OptiBusMessage changeParameterMessage;
                                if (drive.DriveType == DriveTypeEnum.Edrive && CurrentParameter.GroupNumber != 0)
                                {
                                    changeParameterMessage = builder.WriteSingleParameterValue(drive.Address, CurrentParameter.parameterNumber, 0, 0, toBytes);
                                }
                                else
                                {
                                    changeParameterMessage = builder.WriteSingleParameterValue(drive.Address, CurrentParameter.GroupNumber, CurrentParameter.parameterNumber, 0, toBytes);
                                }
                                OptiBusMessage reply = await App.BTComms.SendAndReceiveMessage(changeParameterMessage, 1000);
                                if (reply is OptiBus_Set_ParameterMessageReply)
                                {
                                    // After a successful address write the drive is expected to
                                    // answer at the new address. Any reply to a handshake there
                                    // moves drive.Address and the polling request to it, so the
                                    // read-back that follows and later polls use the new address.
                                    if (CurrentParameter.isAddressParameter)
                                    {
                                        int ChangeRequestedAddress = (int)double.Parse(changeParameterValue);
                                        OptiBusMessage msg = builder.IDHandshakeMessage(ChangeRequestedAddress, 14, 14, 14);
                                        reply = await App.BTComms.SendAndReceiveMessage(msg, 1000);
                                        if(reply != null)
                                        {
                                            drive.Address = (int)double.Parse(changeParameterValue);
                                            if (drive.DriveType == DriveTypeEnum.Edrive && CurrentParameter.GroupNumber != 0)
                                            {
                                                ReadParameter = builder.ReadParameterValue(drive.Address, CurrentParameter.parameterNumber, 0, 0);
                                            }
                                            else
                                            {
                                                ReadParameter = builder.ReadParameterValue(drive.Address, CurrentParameter.GroupNumber, CurrentParameter.parameterNumber, 0);
                                            }
                                        }
                                    }
                                    OptiBusMessage readParameterMessage = builder.ReadParameterValue(drive.Address, drive.DriveType == DriveTypeEnum.Edrive && CurrentParameter.GroupNumber != 0 ? CurrentParameter.parameterNumber : CurrentParameter.GroupNumber, drive.DriveType == DriveTypeEnum.Edrive && CurrentParameter.GroupNumber != 0 ? 0 : CurrentParameter.parameterNumber, 0);
                                    reply = await App.BTComms.SendAndReceiveMessage(readParameterMessage, 1000);
                                    if (reply is OptiBus_Get_ParameterMessageReply)
                                    {
                                        parameterChanged = true;
                                        OptiBus_Get_ParameterMessageReply typedReply = (OptiBus_Get_ParameterMessageReply)reply;
                                        Device.BeginInvokeOnMainThread(() =>
                                        {
                                            SetGuiValues();
                                        });
                                    }
                                }
                                else if (reply is OptiBusErrorMessageReply)
                                {
                                    OptiBusErrorMessageReply errorMsg = (OptiBusErrorMessageReply)reply;
                                    // Even after an error reply to an address write, a handshake
                                    // at the new address is tried after 500 ms. A reply there is
                                    // handled exactly like a successful write; no reply leads to
                                    // the alert and UndoChanges.
                                    if (CurrentParameter.isAddressParameter)
                                    {
                                        await Task.Delay(500);
                                        OptiBusMessage msg = builder.IDHandshakeMessage(int.Parse(changeParameterValue, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture), 14, 14, 14);
                                        reply = await App.BTComms.SendAndReceiveMessage(msg, 1000);
                                        if (reply != null)
                                        {
                                            drive.Address = (int)double.Parse(changeParameterValue);
                                            if (drive.DriveType == DriveTypeEnum.Edrive && CurrentParameter.GroupNumber != 0)
                                            {
                                                ReadParameter = builder.ReadParameterValue(drive.Address, CurrentParameter.parameterNumber, 0, 0);
                                            }
                                            else
                                            {
                                                ReadParameter = builder.ReadParameterValue(drive.Address, CurrentParameter.GroupNumber, CurrentParameter.parameterNumber, 0);
                                            }
                                            OptiBusMessage readParameterMessage = builder.ReadParameterValue(drive.Address, drive.DriveType == DriveTypeEnum.Edrive && CurrentParameter.GroupNumber != 0 ? CurrentParameter.parameterNumber : CurrentParameter.GroupNumber, drive.DriveType == DriveTypeEnum.Edrive && CurrentParameter.GroupNumber != 0 ? 0 : CurrentParameter.parameterNumber, 0);
                                            reply = await App.BTComms.SendAndReceiveMessage(readParameterMessage, 1000);
                                            if (reply is OptiBus_Get_ParameterMessageReply)
                                            {
                                                parameterChanged = true;
                                                OptiBus_Get_ParameterMessageReply typedReply = (OptiBus_Get_ParameterMessageReply)reply;
                                                Device.BeginInvokeOnMainThread(() =>
                                                {
                                                    SetGuiValues();
                                                });
                                            }
                                        }
                                        else
                                        {
                                            Device.BeginInvokeOnMainThread(async () =>
                                            {
                                                if (errorMsg.GetErrorMessage() != "")
                                                {
                                                    await DisplayAlert(WelriVik.Globalisation.Resource.Generic_ErrorString.ToUpper(), errorMsg.GetErrorMessage(), WelriVik.Globalisation.Resource.Generic_OkString);
                                                }
                                            });
                                            await UndoChanges(errorMsg);
                                        }
                                    }
                                    else
                                    {
                                        Device.BeginInvokeOnMainThread(async () =>
                                        {
                                            if (errorMsg.GetErrorMessage() != "")
                                            {
                                                await DisplayAlert(WelriVik.Globalisation.Resource.Generic_ErrorString.ToUpper(), errorMsg.GetErrorMessage(), WelriVik.Globalisation.Resource.Generic_OkString);
                                            }
                                        });
                                        await UndoChanges(errorMsg);
                                    }
                                }
                            });
                        }
                        else if (isOffline && IsValueInRange)
                        {                          
                            if (CurrentParameter is RangeParameter)
                            {
                                (CurrentParameter as RangeParameter).SetDisplayCurrent(0, changeParameterValue);
                            }
                            // Offline, an address parameter changes the address held in drive
                            // directly, because there is no bus exchange to check it.
                            if (CurrentParameter.isAddressParameter)
                            {
                                drive.Address = int.Parse(changeParameterValue);
                            }
                            parameterChanged = true;
                            SetGuiValues();
                        }
                    }
                    else if (!IsValueInRange)
                    {
                        DisplayAlert(WelriVik.Globalisation.Resource.Generic_ErrorString.ToUpper(), WelriVik.Globalisation.Resource.DriveParameter_ValueOutOfRange, WelriVik.Globalisation.Resource.Generic_OkString);
                    }

                }
            }
        }

        /// <summary>
        /// Shows the options as an action sheet and writes the chosen one unless Cancel was picked.
        /// The choice is stored, turned into an internal integer (through the composite when there
        /// is one) and written only if that integer is at least RawMinValue. The value is then read
        /// back and redrawn online, or just redrawn offline.
        /// </summary>
        private async Task Handle_List_ParamChange()
        {            
            var action = await DisplayActionSheet(CurrentParameter.ShortDescription, WelriVik.Globalisation.Resource.Generic_CancelString, null, (CurrentParameter as ListParameter).GetOptionList().ToArray());

            if (action != WelriVik.Globalisation.Resource.Generic_CancelString)
            {
                (CurrentParameter as ListParameter).SetDisplayCurrent(action);
                int newValue = 0;
                if (CurrentParameter.CompositeParam != null)
                {
                    CurrentParameter.CompositeParam.recalc_CompositeParam();
                    newValue = CurrentParameter.CompositeParam.getInternalCurrent(0);
                }
                else
                {
                    newValue = CurrentParameter.getInternalCurrent(0);
                }
                int nv = newValue;
                if (nv >= CurrentParameter.RawMinValue)
                {
                    if (!isOffline)
                    {
                        byte[] toBytes = ParamHelper.IntToDataArray(nv);
                        await Task.Run(async () =>
                        {
                            OptiBusMessage changeParameterMessage;
                            if (drive.DriveType == DriveTypeEnum.Edrive && CurrentParameter.GroupNumber != 0)
                            {
                                changeParameterMessage = builder.WriteSingleParameterValue(drive.Address, CurrentParameter.parameterNumber, 0, 0, toBytes);
                            }
                            else
                            {
                                changeParameterMessage = builder.WriteSingleParameterValue(drive.Address, CurrentParameter.GroupNumber, CurrentParameter.parameterNumber, 0, toBytes);
                            }
                            OptiBusMessage reply = await App.BTComms.SendAndReceiveMessage(changeParameterMessage, 1000);
                            if (reply is OptiBus_Set_ParameterMessageReply)
                            {
                                OptiBusMessage readParameterMessage = builder.ReadParameterValue(drive.Address, drive.DriveType == DriveTypeEnum.Edrive && CurrentParameter.GroupNumber != 0 ? CurrentParameter.parameterNumber : CurrentParameter.GroupNumber, drive.DriveType == DriveTypeEnum.Edrive && CurrentParameter.GroupNumber != 0 ? 0 : CurrentParameter.parameterNumber, 0);
                                reply = await App.BTComms.SendAndReceiveMessage(readParameterMessage, 1000);
                                if (reply is OptiBus_Get_ParameterMessageReply)
                                {
                                    parameterChanged = true;
                                    OptiBus_Get_ParameterMessageReply typedReply = (OptiBus_Get_ParameterMessageReply)reply;
                                    Device.BeginInvokeOnMainThread(() =>
                                    {
                                        SetGuiValues();
                                    });
                                }
                            }
                            else if (reply is OptiBusErrorMessageReply)
                            {
                                OptiBusErrorMessageReply errorMsg = (OptiBusErrorMessageReply)reply;
                                Device.BeginInvokeOnMainThread(async () =>
                                {
                                    if (errorMsg.GetErrorMessage() != "")
                                    {
                                        await DisplayAlert(WelriVik.Globalisation.Resource.Generic_ErrorString.ToUpper(), errorMsg.GetErrorMessage(), WelriVik.Globalisation.Resource.Generic_OkString);
                                    }
                                });
                                await UndoChanges(errorMsg);
                            }
                        });
                    }
                    else
                    {
                        parameterChanged = true;
                        SetGuiValues();
                    }
                }
            }
        }

        /// <summary>
        /// Steps a flag machine on the main thread for each failed write. On the first call it only
        /// clears isFirstRun, on the next it sets isUndoingUserEdit, and on the call after that it
        /// shows the error and clears the flag again. Over three failures the sequence is nothing,
        /// arm, alert.
        /// </summary>
        private async Task UndoChanges(OptiBusErrorMessageReply error)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                if (isUndoingUserEdit)
                {

                    await DisplayAlert(WelriVik.Globalisation.Resource.Generic_ErrorString.ToUpper(), error.GetErrorMessage(), WelriVik.Globalisation.Resource.Generic_OkString);
                    isUndoingUserEdit = false;
                }
                else if (!isFirstRun)
                {
                    isUndoingUserEdit = true;
                }
                else
                {
                    isFirstRun = false;
                }
            });
        }

        /// <summary>
        /// Shows the parameter's long description in an alert titled with its short description in
        /// upper case.
        /// </summary>
        private void ToolBarButton_LongDesc_Clicked(object sender, EventArgs e)
        {
            DisplayAlert(CurrentParameter.ShortDescription.ToUpper(), CurrentParameter.LongDescription, WelriVik.Globalisation.Resource.Generic_OkString);
        }
    }
}
