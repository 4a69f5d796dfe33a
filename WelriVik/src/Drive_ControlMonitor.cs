/*
 * Runs a monitor-and-control page for one drive: it polls the drive over the stick connection for
 * live speed, current, power, temperature and status, and queues start, stop, reset and
 * speed-reference commands. OnAppearing starts a loop that awaits GetDataFromDrive over and over.
 * Each pass sends the commands queued by the button handlers, then a fixed set of poll requests
 * for the drive type, routes each reply by its type into fields and GUIData, and clears the queue.
 * The controls start locked and can be unlocked only while the drive is in keypad mode and the
 * stick is unlocked. Connection loss, an error reply with code 252, or the page disappearing
 * clears continueWithMessages, which ends the loop.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using System.Xml.Serialization;
using System.Threading.Tasks;
using WelriVik.Communications;
using WelriVik.Helpers;
using WelriVik.optibus;
using WelriVik.Screens;

namespace WelriVik
{
    public partial class Drive_ControlMonitor : ContentPage
    {

        private bool TriggerCollector = false;
        /// <summary>
        /// Speed reference in actual units, signed. It is refreshed from speed-reference parameter
        /// replies, the speed-reference reply, or the keypad pot value in status replies. Start,
        /// direction and the on-screen target speed all use it.
        /// </summary>
        double speedRef;
        /// <summary>
        /// Upper bound for a typed speed reference. The default of 100 applies only until a status
        /// or rated-speed reply replaces it with the drive's converted maximum speed.
        /// </summary>
        double motorRatedSpeed = 100;
        double motorRatedCurrent = 100;
        /// <summary>
        /// Peak values seen while the page is open. A reading replaces its peak only when it is
        /// larger. For power the stored peak may be the reading scaled by 1.34, depending on the
        /// power unit.
        /// </summary>
        double MaxSpeedRead;
        double MaxCurrentRead;
        double MaxPowerRead;
        /// <summary>
        /// View model behind the three gauges and the status label. Poll replies write into it, and
        /// UpdateGui copies it to the screen on the main thread.
        /// </summary>
        driveControlMonitor GUIData;

        DriveDetails Drive;

        Gauge GaugeA;
        Gauge GaugeB;
        Gauge GaugeC;
        Screens.busyIndicatorControl directionRotate;

        /// <summary>
        /// Holds the scaling state (speed range scaling, pole pairs) that every internal/actual
        /// speed conversion on this page goes through. Keypad mode and reversibility are also set
        /// on it from status replies.
        /// </summary>
        Drive_ControlMonitorCS ControlMonitor;

        /// <summary>
        /// Raw motor speed from the latest information or display-value reply, before conversion.
        /// </summary>
        int rawMotorSpeed;
        double MotorSpeedValue;
        double CurrentValue;
        double PowerValue;
        /// <summary>
        /// Outgoing commands. Handlers append to it between or during polls. GetDataFromDrive
        /// appends poll requests to this same list, sends everything, then clears it.
        /// </summary>
        List<OptiBusMessage> MessageQueue = new List<OptiBusMessage>();
        OptiBusMessageBuilder builder = new OptiBusMessageBuilder();
        int statusTripCode;
        int driveTemp;
        /// <summary>
        /// Digital input word from the latest status reply. Bit value 8 on E-drives and bit value 2
        /// on P-drives decides the sign applied to speed references written or read on this page.
        /// </summary>
        int driveDigitalInput;
        int controlMode;
        int keyPadRestartMode;
        /// <summary>
        /// Set from each status reply. Start is refused with an error alert while this is false.
        /// </summary>
        bool driveIsEnabled = false;

        /// <summary>
        /// Keeps the polling loop in OnAppearing running. GetDataFromDrive also checks it before
        /// every send, so clearing it stops the current pass at the next message.
        /// </summary>
        bool continueWithMessages = true;

        /// <summary>
        /// Kept on while the page is visible and turned off again in OnDisappearing.
        /// </summary>
        LockPreventHelper PreventLock = new LockPreventHelper();

        string MainStatusString = "";
        Color statusColor = App.CompanyColour.DarkOnLight.Text;

        /// <summary>
        /// True only after the user has unlocked the controls through Lock_Clicked. LockControls
        /// resets it.
        /// </summary>
        bool isUnLocked = false;
        /// <summary>
        /// Last stick lock state seen by the poll loop. A change to locked while the controls are
        /// unlocked locks them again.
        /// </summary>
        bool isOptiStickLocked = true;

        /// <summary>The stick's lock state, as its status byte last reported it; a drive reached without a stick has no stick lock.</summary>
        static bool StickLocked => (App.CommsConnection as OptistickSmart)?.IsLocked ?? (App.CommsConnection as Optistick2)?.IsLocked ?? false;

        /// <summary>
        /// Direction shown by the rotating direction image comes from the measured motor speed. The
        /// direction control button's image comes from the sign of speedRef.
        /// </summary>
        bool MotorDirection = true;
        bool ControlDirection = true;
        string MotorDirectionImage = "";
        string ControlDirectionImage = "";

        /// <summary>
        /// Number of poll passes still to wait after a direction change before the
        /// control-direction image and button are updated again. DirectionControl_Clicked sets it
        /// to 3.
        /// </summary>
        byte directionChangedCountDown = 0;
        bool AwaitingDirectionChangedCountDown = false;

        /// <summary>
        /// constructior
        /// </summary>
        /// <param name="Drive">the selected drive</param>
        public Drive_ControlMonitor(DriveDetails Drive)
        {
            // Sets up the header, gauges and buttons, and picks the monitor definition for the
            // display language. It reads nothing from the drive; polling starts in OnAppearing.
            NavigationPage.SetBackButtonTitle(this, WelriVik.Globalisation.Resource.generic_back);
            InitializeComponent();
            driveHeaderControl.SetupDriveHeader(Drive, App.CommsConnection);
            BackgroundColor = App.CompanyColour.DarkOnLight.BackGround;
            this.Drive = Drive;

            directionRotate = new Screens.busyIndicatorControl();

            GUIData = new driveControlMonitor();

            // The gauge fields point at the view model's gauge objects, so values written to
            // GUIData.SpeedGauge and the others show up through these controls.
            GaugeA = GUIData.SpeedGauge;
            GaugeB = GUIData.CurrentGauge;
            GaugeC = GUIData.PowerGauge;

            // Only the speed gauge is editable. Its ChangeValue event opens the speed-reference
            // prompt, and the current and power gauges are read-only.
            speedGauge.Gauge = GaugeA;
            speedGauge.G1Enabled = true;
            speedGauge.IsReadOnly = false;
            speedGauge.Title = WelriVik.Globalisation.Resource.ControlMonitor_Speed_Gauge_Title;
            speedGauge.ChangeValue += SpeedGauge_ChangeValue;
            currentGauge.Gauge = GaugeB;
            currentGauge.G1Enabled = true;
            currentGauge.IsReadOnly = true;
            currentGauge.Title = WelriVik.Globalisation.Resource.ControlMonitor_Current_Gauge_Title;
            powerGauge.Gauge = GaugeC;
            powerGauge.G1Enabled = false;
            powerGauge.IsReadOnly = true;
            powerGauge.Title = WelriVik.Globalisation.Resource.ControlMonitor_Power_gauge_Title;
            driveStatusLabel.Text = "Waiting for data...";
            driveStatusLabel.TextColor = App.CompanyColour.LightOnDark.Text;

            // The power gauge's rated value is set to twice the drive's power rating.
            GUIData.PowerDriveRated = Drive.PowerRating * 2;

            double buttonFontSize = 18d;
            double buttonImageSize = buttonFontSize * 1.5;
            Label_ControlButton.Text = WelriVik.Globalisation.Resource.Generic_Start;
            Label_ControlButton.TextColor = Color.White;
            Label_ControlButton.FontSize = buttonFontSize;
            Label_ControlButton.LineBreakMode = LineBreakMode.NoWrap;
            Image_ControlButton.Source = "Start.png";

            Label_StopButton.Text = WelriVik.Globalisation.Resource.Generic_Stop;
            Label_StopButton.TextColor = Color.White;
            Label_StopButton.LineBreakMode = LineBreakMode.NoWrap;
            Label_StopButton.FontSize = buttonFontSize;
            Image_StopButton.Source = "Stop.png";

            Image_StopButton.WidthRequest = buttonImageSize;
            Image_StopButton.HeightRequest = buttonImageSize;
            Image_ControlButton.WidthRequest = buttonImageSize;
            Image_ControlButton.HeightRequest = buttonImageSize;

            Title = WelriVik.Globalisation.Resource.ScreenTitle_Drive_ControlMonitor.ToUpper();

            // Defaults to the first monitor definition, so DriveDefinition.monitor needs at least
            // one entry. The loop keeps the last entry whose language matches the display
            // language. With no match, the first entry stays.
            monitorDefinition monitor = Drive.DriveDefinition.monitor[0];
            foreach (monitorDefinition monitorItem in Drive.DriveDefinition.monitor)
            {
                if (monitorItem.language == WelriVik.Helpers.Settings.DisplayLanguage)
                {
                    monitor = monitorItem;
                }
            }

            // The monitor definition chosen above goes into the conversion helper used for all
            // speed scaling on this page.
            this.ControlMonitor = new Drive_ControlMonitorCS
            {
                MonitorDefinition = monitor
            };
        }

        /// <summary>
        /// on speed reference value changed
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event args</param>
        private async void SpeedGauge_ChangeValue(object sender, EventArgs e)
        {
            // The control button is enabled only while the controls are unlocked, so taps on the
            // speed gauge do nothing while the controls are locked.
            if (ControlButton.IsEnabled)
            {
                var promptconfig = new Acr.UserDialogs.PromptConfig
                {
                };

                promptconfig.SetCancelText(WelriVik.Globalisation.Resource.Generic_CancelString);
                promptconfig.SetOkText(WelriVik.Globalisation.Resource.Generic_Commit_string);
                // The prompt message is filled with the gauge minimum, the gauge maximum and the
                // current speed reference without its sign.
                promptconfig.SetMessage(string.Format(WelriVik.Globalisation.Resource.MonitorAndControl_PleaseInputNumberBetweenXandY, GUIData.SpeedGauge.Minimum, GUIData.SpeedGauge.Maximum, Math.Abs(speedRef)));
                promptconfig.SetTitle(WelriVik.Globalisation.Resource.MonitorAndControl_SetSpeedReference);
               
                promptconfig.SetInputMode(App.SelectNumericKeyboard());

                // The placeholder shows the magnitude of the current reference. The direction is
                // handled separately, when the new value is written.
                promptconfig.Placeholder = Math.Abs(speedRef).ToString();

                var result = await Acr.UserDialogs.UserDialogs.Instance.PromptAsync(promptconfig);

                if (result.Ok)
                {
                    // Only a confirmed prompt goes on to validation and queuing. Cancel leaves the
                    // reference unchanged.
                    SpeedReferenceChanged(result.Text);
                }
            }

        }
               

        /// <summary>
        /// event handlder for stop button press
        /// if the user presses stop then we 
        /// want to stop
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnStopButtonPress(object sender, EventArgs e)
        {
            OptiBusMessage message = null;

            // The direction animation is stopped at once. The next poll pass restarts it if the
            // motor is still turning.
            directionRotate.Stop();
            // While the drive is tripped, the same button sends a reset instead of a stop.
            // UpdateGui relabels it "Reset" in that state.
            if (GUIData.DriveTripCode != 0)
            {
                message = builder.DriveControlMessage_Reset(Drive.Address);
            }
            else
            {
                message = builder.DriveControlMessage_Stop(Drive.Address);
            }
            // The command is only queued here, not sent. It goes out at the start of the next poll
            // pass, ahead of that pass's poll requests.
            if ((message != null) && (!MessageQueue.Contains(message)))
            {
                MessageQueue.Add(message);
            }
        }


        /// <summary>
        /// Event handler for start button
        /// if the user presses start then we 
        /// want to start. 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void OnControlButtonPress(object sender, System.EventArgs e)
        {

            // The enabled flag comes from the last status reply. Before any status reply has
            // arrived it is false, and start is refused.
            if (driveIsEnabled)
            {
                OptiBusMessage message = null;

                Button button = (Button)sender;

                message = builder.DriveControlMessage_Start(Drive.Address);
                if (message != null)
                {
                    if (!MessageQueue.Contains(message))
                    {
                        MessageQueue.Add(message);
                    }
                    // After the start command, the current reference is written again. This way
                    // the drive starts with the speed shown on the page.
                    double localSpeedRef = speedRef;

                    // The sign is flipped when bit value 8 (E-drive) or 2 (P-drive) is set in the
                    // digital inputs. For example, a speedRef of 40 on an E-drive with that bit
                    // set is written as the internal value for -40.
                    if ((((driveDigitalInput & 8) != 0) && Drive.DriveType == DriveTypeEnum.Edrive) ||
                        (((driveDigitalInput & 2) != 0) && Drive.DriveType == DriveTypeEnum.Pdrive))
                    {
                        localSpeedRef = -localSpeedRef;
                    }

                    // Speed is converted with the scaling last received in an information or
                    // display-value reply.
                    short internalspeed = ControlMonitor.ConvertActualSpeedToInternal(localSpeedRef);
                    OptiBusMessage newMessage = builder.WriteSpeedReference(Drive.Address, internalspeed);
                    if (!MessageQueue.Contains(newMessage))
                    {
                        MessageQueue.Add(newMessage);
                    }
                }
            }
            else
            {
                DisplayAlert(Globalisation.Resource.Generic_ErrorString.ToUpper(),
                    Globalisation.Resource.OptibusError_0x06,
                    Globalisation.Resource.Generic_OkString);
            }
        }


        /// <summary>
        /// On viewsiable
        /// start monitoring the drive
        /// </summary>
        protected override async void OnAppearing()
        {
            base.OnAppearing();
            driveHeaderControl.InitialiseActionListeners();

            // Every control starts disabled and the lock icon shows locked, so the user has to
            // unlock again each time the page appears.
            ControlButton.IsEnabled = false;
            StopButton.IsEnabled = false;

            DirectionControlButton.IsEnabled = false;
            DirectionControlImage.IsEnabled = false;
          
            lockButton.Image = "Monitor_control_Locked.png";
            DriveControlButtons.IsEnabled = true;

            // These subscriptions are removed in OnDisappearing, so each visible period holds
            // exactly one pair.
            App.OnConnectionToDriveLost += App_OnConnectionToDriveLost;
            App.OnConnectionToStickLost += App_ConnectionToStickLost;

            // Turned on for the time the page is visible; OnDisappearing turns it off.
            PreventLock.PreventLock(true);

            UpdateGui();

           
            // Each pass is awaited before the next begins, so messages go to the drive one at a
            // time. The loop exits after the pass in which continueWithMessages is cleared.
            continueWithMessages = true;
            while (continueWithMessages)
            {
                await GetDataFromDrive(MessageQueue);
            }
        }

        /// <summary>
        /// On action listeners
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void App_OnConnectionToDriveLost(object sender, EventArgs e)
        {
            // Stops polling before handing over, so no further requests go to a drive that is
            // gone. The hand-off runs on the main thread because it works with the page.
            continueWithMessages = false;
            Device.BeginInvokeOnMainThread(async () =>
            {
                await App.HandleDriveConnectionLost(this);
            });
        }

        /// <summary>
        /// Event handler for connection lost
        /// so go back to find sticks screen
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void App_ConnectionToStickLost(object sender, EventArgs e)
        {
            // Same pattern as the drive-loss handler, but for the stick connection.
            continueWithMessages = false;
            Device.BeginInvokeOnMainThread(async () =>
            {
                await App.HandleConnectionLost(this);
            });

        }

       
        /// <summary>
        /// On disappearing
        /// </summary>
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            if (TriggerCollector)
            {
                BindingContext = null;
                Content = null;
                GC.Collect();
            }
            // stop the drive getting data
            PreventLock.PreventLock(false);

            // The pass in progress finishes its current message. It stops before the next send,
            // because the loop checks this flag before each one.
            continueWithMessages = false;

            // Unsubscribing here pairs with the subscriptions made in OnAppearing.
            App.OnConnectionToDriveLost -= App_OnConnectionToDriveLost;
            App.OnConnectionToStickLost -= App_ConnectionToStickLost;

            driveHeaderControl.DeinitialiseActionListeners();
        }

        /// <summary>
        /// update the gui
        /// </summary>
        private void UpdateGui()
        {

            // The gauge controls are redrawn from GUIData. Passing isUnLocked lets the controls
            // reflect whether the speed gauge can be edited.
            GaugeA = GUIData.SpeedGauge;
            speedGauge.Refresh(isUnLocked);

            GaugeB = GUIData.CurrentGauge;
            currentGauge.Refresh(isUnLocked);

            GaugeC = GUIData.PowerGauge;
            powerGauge.Refresh(isUnLocked);

            // When the status text equals the tripped status, the label shows the trip code text
            // and the stop button is relabelled "Reset". This matches OnStopButtonPress, which
            // sends a reset while a trip code is set.
            if (GUIData.DriveStatus == WelriVik.Globalisation.Resource.DriveStatus_Tripped)
            {
                driveStatusLabel.Text = GUIData.statusTripCodeText;
                Label_StopButton.Text = WelriVik.Globalisation.Resource.Generic_Reset;
            }
            else
            {
                driveStatusLabel.Text = GUIData.DriveStatus;
                Label_StopButton.Text = WelriVik.Globalisation.Resource.Generic_Stop;
            }

            // Colour comes from the last status reply, stored in GUIData.
            driveStatusLabel.TextColor = GUIData.DriveStatusColor;
        }

        /// <summary>
        /// When the speed reference entry completes
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments</param>
        private void Entry_Completed(object sender, FocusEventArgs e)
        {
            // Typed text from the entry goes through the same validation and queuing as the gauge
            // prompt.
            SpeedReferenceChanged((sender as Entry).Text);
        }


        /// <summary>
        /// Updates the GUI accordingly when the speed reference value has changed.
        /// </summary>
        /// <param name="entryText">The entered speed reference text</param>
        private void SpeedReferenceChanged(string entryText)
        {
            // When the current culture's decimal separator is not a comma, a comma is replaced by a
            // point before parsing. For example, "12,5" becomes "12.5".
            if (entryText.Contains(",") && System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator != ",")
            {
                entryText = entryText.Replace(',', '.');
            }
            double newSpeedRef;
            // Empty or unparsable text is ignored with no alert. Only a parsed number reaches the
            // range check.
            if ((entryText != "") && double.TryParse(entryText, out newSpeedRef))
            {
                // Only values from 0 up to the rated speed (magnitude) are accepted. For example,
                // with motorRatedSpeed 1500, 1500 is accepted, while 1500.1 or -5 raises an
                // out-of-range alert.
                if ((newSpeedRef <= Math.Abs(motorRatedSpeed)) && (newSpeedRef >= 0))
                {
                    int internalSpeed = ControlMonitor.ConvertActualSpeedToInternal(newSpeedRef);
                    // True when the direction bit (8 on E-drives, 2 on P-drives) is clear in the
                    // last digital input word.
                    bool reverseDigitalspeedRef = ((driveDigitalInput & 8) == 0 && Drive.DriveType == DriveTypeEnum.Edrive) ||
                                ((driveDigitalInput & 2) == 0 && Drive.DriveType == DriveTypeEnum.Pdrive);

                    // The typed value is made negative only when all three conditions hold: the
                    // motor is measured as turning in reverse, the control mode is 2, and the
                    // direction bit is clear. For example, typing 30 then writes the internal
                    // value for -30, so the reversed running direction is kept.
                    if (!MotorDirection && (controlMode == 2) && reverseDigitalspeedRef)
                    {
                        internalSpeed = -internalSpeed;
                    }

                    // The cast to short assumes the internal value fits 16 bits; any value within
                    // the rated speed is converted first.
                    OptiBusMessage writeSpeedRefMessage = builder.WriteSpeedReference(Drive.Address, (short)internalSpeed);

                    MessageQueue.Add(writeSpeedRefMessage);
                }
                else
                {
                    DisplayAlert(Globalisation.Resource.Generic_ErrorString.ToUpper(),
                        Globalisation.Resource.DriveParameter_ValueOutOfRange,
                        Globalisation.Resource.Generic_OkString);
                }
            }
        }

        /// <summary>
        /// loop thru the message queue to get request message responses
        /// </summary>
        /// <param name="messageQueueCopy">the messages to send</param>
        private async Task<bool> GetDataFromDrive(List<OptiBusMessage> messageQueueCopy)
        {
            // Each pass appends the poll requests for the drive type after any queued commands. In
            // order, they ask for the rated-current parameter, the display/information values and
            // the status register.
            if (Drive.DriveType == DriveTypeEnum.Edrive)
            {
                OptiBusMessage statusRequestControl_Register_Emessage = builder.StatusAndControlRegRequest_E_drive(Drive.Address);
                OptiBusMessage displayInformationRequestmessage = builder.DisplayInformationRequest(Drive.Address);
                OptiBusMessage messageReqMotRatedCurrent = builder.ReadParameterValue(Drive.Address, 8, 0, 0);
                messageQueueCopy.Add(messageReqMotRatedCurrent);
                messageQueueCopy.Add(displayInformationRequestmessage);
                messageQueueCopy.Add(statusRequestControl_Register_Emessage);
            }
            else
            {
                OptiBusMessage statusRequestControl_Register_Pmessage = builder.StatusRequest_P_Drive(Drive.Address);
                OptiBusMessage displayInformationRequestmessage = builder.DisplayValueRequest_P_Drive(Drive.Address);
                OptiBusMessage messageReqMotRatedCurrent = builder.ReadParameterValue(Drive.Address, 1, 8, 0);
                messageQueueCopy.Add(messageReqMotRatedCurrent);
                messageQueueCopy.Add(displayInformationRequestmessage);
                messageQueueCopy.Add(statusRequestControl_Register_Pmessage);
            }

            // The speed reference parameter is polled only outside keypad mode. In keypad mode,
            // status replies provide it from the digital pot value.
            if (!ControlMonitor.isInKeyPadMode)
            {
                if (Drive.DriveType == DriveTypeEnum.Edrive)
                {
                    OptiBusMessage requestSpeedRefMessage = builder.ReadParameterValue(Drive.Address, 0, 3, 0);
                    messageQueueCopy.Add(requestSpeedRefMessage);
                }
                else
                {
                    OptiBusMessage requestSpeedRefMessage = builder.ReadParameterValue(Drive.Address, 0, 4, 0);
                    messageQueueCopy.Add(requestSpeedRefMessage);
                }
            }

            OptiBusMessage messgaeReply = null;

            // The count is re-read on every iteration, so commands added by handlers while a send
            // is awaited are also sent in this same pass.
            for (int i = 0; i < messageQueueCopy.Count; i++)
            {
                try
                {
                    if (i >= messageQueueCopy.Count)
                    {
                        break;
                    }

                    // Checked before each send, so leaving the page or losing a connection stops
                    // the pass without waiting for the remaining requests.
                    if (!continueWithMessages)
                    {
                        break;
                    }

                    // Each request waits for its reply with a 1000 argument before the next is
                    // sent. The reply's runtime type chooses the branch below.
                    messgaeReply = await App.CommsConnection.SendAndReceiveMessage(messageQueueCopy[i], 1000);

                    OptiBusGenericMessageReply reply = messgaeReply as OptiBusGenericMessageReply;
                    if (reply != null)
                    {
                        // Generic replies for these types carry nothing to store. They are
                        // consumed here without changing any state.
                        switch (reply.GetMessageType())
                        {
                            case 0x00:
                            case 0x01:
                            case 0x02:
                            case 0x03:
                                break;
                        }
                    }
                    else
                    {
                        OptiBusInformationMessageReply message = messgaeReply as OptiBusInformationMessageReply;
                        if (message != null)
                        {
                            // Information replies carry the scaling used by every later
                            // conversion. The scaling is stored before this reply's own speed is
                            // converted.
                            rawMotorSpeed = message.getMotorSpeed();
                            ControlMonitor.SpeedRangeScaling = message.getSpeedRangeScaling();
                            ControlMonitor.PolePairs = message.getMotorPolePairs();
                            MotorSpeedValue = ControlMonitor.ConvertInternalSpeedToActual(rawMotorSpeed);
                            // Peaks only grow. A negative speed never replaces the peak, because
                            // the comparison uses the signed value.
                            if (MotorSpeedValue > MaxSpeedRead)
                            {
                                MaxSpeedRead = MotorSpeedValue;
                            }

                            CurrentValue = message.getMotorCurrent();
                            if (CurrentValue > MaxCurrentRead)
                            {
                                MaxCurrentRead = CurrentValue;
                            }

                            // Power is rounded to two decimals. When it exceeds the peak, the
                            // power unit decides whether the peak stores the value as is or scaled
                            // by 1.34. For example, 2.0 with unit 0 gives a peak of 2.0, and with
                            // another unit it gives 2.68.
                            PowerValue = Math.Round(message.getRealTimePower(), 2);
                            if (PowerValue > MaxPowerRead)
                            {
                                if (message.getPowerUnit() == 0)
                                {
                                    Drive.IsKw = true;
                                    MaxPowerRead = PowerValue;
                                }
                                else
                                {
                                    Drive.IsKw = false;
                                    MaxPowerRead = PowerValue * 1.34;
                                }
                            }

                            driveTemp = message.getDriveTemp();

                            // The target speed shown is the speedRef stored so far, which may come
                            // from an earlier reply in this or a previous pass.
                            GUIData.SpeedTarget = speedRef;
                            GUIData.SpeedActual = MotorSpeedValue;
                            GUIData.SpeedPeak = MaxSpeedRead;
                            GUIData.CurrentActual = CurrentValue;
                            GUIData.CurrentPeak = MaxCurrentRead;
                            GUIData.Poweractual = PowerValue;
                            GUIData.PowerUnits = Drive.PowerUnit;
                            GUIData.Powerpeak = MaxPowerRead;
                            GUIData.DriveTemperature = driveTemp;
                            if (ControlMonitor.IsRPM)
                            {
                                GUIData.SpeedUnits = WelriVik.Globalisation.Resource.Generic_RPM;
                            }
                            else
                            {
                                GUIData.SpeedUnits = WelriVik.Globalisation.Resource.Generic_Hz;
                            }
                        }
                        else
                        {


                            // A dedicated speed-reference reply replaces speedRef directly after
                            // conversion.
                            OptiBusSpeedReferenceMessageReply speedRefMessage = messgaeReply as OptiBusSpeedReferenceMessageReply;
                            if (speedRefMessage != null)
                            {
                                speedRef = ControlMonitor.ConvertInternalSpeedToActual(speedRefMessage.getSpeedRef);
                            }
                            else
                            {
                                OptibusStatusRequest_E_DriveMessageReply statusMessage = messgaeReply as OptibusStatusRequest_E_DriveMessageReply;
                                if (statusMessage != null)
                                {
                                    // The sub-status is appended on a second line only when it is
                                    // non-empty. For example, main "Running" with sub-status
                                    // "Accel" shows both, and with an empty sub-status only
                                    // "Running" is shown.
                                    string mainStatWithSubStat = "{0}";
                                    if (statusMessage.GetDriveStatusMsgs().SubStatus != "")
                                    {
                                        mainStatWithSubStat = "{0}\r\n{1}";
                                    }
                                    MainStatusString = string.Format(mainStatWithSubStat, statusMessage.GetDriveStatusMsgs().MainStatus, statusMessage.GetDriveStatusMsgs().SubStatus);
                                    statusColor = statusMessage.getDriveStateColor();
                                    statusTripCode = statusMessage.getTripCode();
                                    driveIsEnabled = statusMessage.isEnabled();
                                    // When the drive leaves keypad mode, the controls are locked.
                                    // Outside keypad mode, unlocking is refused in Lock_Clicked.
                                    var wasInkeyPadMode = ControlMonitor.isInKeyPadMode;
                                    ControlMonitor.CheckIfInKeypadMode(statusMessage.getControlMode());
                                    CanGoInReverse(statusMessage.getControlMode());
                                    if (wasInkeyPadMode != ControlMonitor.isInKeyPadMode)
                                    {
                                        if (!ControlMonitor.isInKeyPadMode)
                                        {
                                            LockControls();
                                        }
                                    }

                                    controlMode = statusMessage.getControlMode();
                                    keyPadRestartMode = statusMessage.getKeypadRestartMode();
                                    motorRatedSpeed = ControlMonitor.ConvertInternalSpeedToActual(statusMessage.getMaximumSpeed());
                                    // In keypad mode the digital pot value is the speed reference.
                                    // The sign test here uses the digital input word stored by the
                                    // previous status reply, because it is updated a few lines
                                    // below.
                                    if (ControlMonitor.isInKeyPadMode)
                                    {
                                        speedRef = ControlMonitor.ConvertInternalSpeedToActual(statusMessage.getDigitalPotValue());
                                        if ((driveDigitalInput & 8) != 0)
                                        {
                                            speedRef = -speedRef;
                                        }
                                    }
                                    driveDigitalInput = statusMessage.getDigitalInputStatusInt();
                                    GUIData.DriveStatus = MainStatusString;
                                    // A trip code is passed on only when bit value 2 of the drive
                                    // state is set. Otherwise it is 0, so the stop button sends
                                    // stop instead of reset.
                                    GUIData.DriveTripCode = ((statusMessage.getDriveStateInt() & 2) != 0) ? statusTripCode : 0;
                                    GUIData.DriveStatusColor = statusColor;
                                    GUIData.statusTripCodeText = GetTripCode(statusMessage.getTripCode());
                                    GUIData.SpeedmotorRated = ControlMonitor.ConvertInternalSpeedToActual(statusMessage.getMaximumSpeed());
                                    GUIData.SpeedActual = ControlMonitor.ConvertInternalSpeedToActual(statusMessage.getMotorSpeed());
                                }
                                else
                                {
                                    OptibusStatusRequest_P_DriveMessageReply p_DriveStatusmessage = messgaeReply as OptibusStatusRequest_P_DriveMessageReply;
                                    if (p_DriveStatusmessage != null)
                                    {
                                        string mainStatWithSubStat = "{0}";
                                        if (p_DriveStatusmessage.GetDriveStatusMsgs().SubStatus != "")
                                        {
                                            mainStatWithSubStat = "{0}\r\n{1}";
                                        }
                                        MainStatusString = string.Format(mainStatWithSubStat, p_DriveStatusmessage.GetDriveStatusMsgs().MainStatus, p_DriveStatusmessage.GetDriveStatusMsgs().SubStatus);
                                        statusColor = p_DriveStatusmessage.getDriveStateColor();
                                        statusTripCode = p_DriveStatusmessage.getTripCode();
                                        driveIsEnabled = p_DriveStatusmessage.isEnabled();
                                        var wasInkeyPadMode = ControlMonitor.isInKeyPadMode;
                                        ControlMonitor.CheckIfInKeypadMode(p_DriveStatusmessage.getControlMode());
                                        CanGoInReverse(p_DriveStatusmessage.getControlMode());
                                        if (wasInkeyPadMode != ControlMonitor.isInKeyPadMode)
                                        {
                                            if (!ControlMonitor.isInKeyPadMode)
                                            {
                                                LockControls();
                                            }
                                        }

                                        controlMode = p_DriveStatusmessage.getControlMode();
                                        motorRatedSpeed = ControlMonitor.ConvertInternalSpeedToActual(p_DriveStatusmessage.getMaximumSpeed());
                                        if (ControlMonitor.isInKeyPadMode)
                                        {
                                            speedRef = ControlMonitor.ConvertInternalSpeedToActual(p_DriveStatusmessage.getDigitalPotValue());
                                            if ((driveDigitalInput & 2) != 0)
                                            {
                                                speedRef = -speedRef;
                                            }
                                        }
                                        // P-drive status gives the digital inputs as text, which
                                        // is parsed to an integer. Text that does not parse
                                        // throws, and the catch below drops the rest of this
                                        // reply.
                                        driveDigitalInput = int.Parse(p_DriveStatusmessage.getDigitalInputStatus());
                                        GUIData.DriveStatus = MainStatusString;
                                        GUIData.DriveTripCode = ((p_DriveStatusmessage.getDriveStateInt() & 2) != 0) ? statusTripCode : 0;
                                        GUIData.DriveStatusColor = statusColor;
                                        GUIData.statusTripCodeText = GetTripCode(p_DriveStatusmessage.getTripCode());
                                        GUIData.SpeedmotorRated = ControlMonitor.ConvertInternalSpeedToActual(p_DriveStatusmessage.getMaximumSpeed());
                                        GUIData.SpeedActual = ControlMonitor.ConvertInternalSpeedToActual(p_DriveStatusmessage.getMotorSpeed());
                                    }
                                    else
                                    {
                                        OptibusDisplayValue_P_Drive_MessageReply displayValueMeassgeP_Drive = messgaeReply as OptibusDisplayValue_P_Drive_MessageReply;
                                        if (displayValueMeassgeP_Drive != null)
                                        {
                                            // P-drive display values feed the same fields and
                                            // peaks as the E-drive information reply, using the
                                            // same order and conversions.
                                            rawMotorSpeed = displayValueMeassgeP_Drive.motorSpeed();
                                            ControlMonitor.SpeedRangeScaling = displayValueMeassgeP_Drive.SpeedRangeScaling();
                                            ControlMonitor.PolePairs = displayValueMeassgeP_Drive.MotorPolePairs();
                                            MotorSpeedValue = ControlMonitor.ConvertInternalSpeedToActual(rawMotorSpeed);
                                            if (MotorSpeedValue > MaxSpeedRead)
                                            {
                                                MaxSpeedRead = MotorSpeedValue;
                                            }

                                            CurrentValue = displayValueMeassgeP_Drive.motorCurrent();
                                            if (CurrentValue > MaxCurrentRead)
                                            {
                                                MaxCurrentRead = CurrentValue;
                                            }

                                            PowerValue = Math.Round(displayValueMeassgeP_Drive.motorPower(), 2);
                                            // Here the peak scaling follows the drive's existing
                                            // IsKw flag, not a unit in the reply, and the
                                            // assignments keep the flag as it was.
                                            if (PowerValue > MaxPowerRead)
                                            {
                                                if (Drive.IsKw)
                                                {
                                                    Drive.IsKw = true;
                                                    MaxPowerRead = PowerValue;
                                                }
                                                else
                                                {
                                                    Drive.IsKw = false;
                                                    MaxPowerRead = PowerValue * 1.34;
                                                }
                                            }

                                            driveTemp = displayValueMeassgeP_Drive.DriveTemperature();

                                            GUIData.SpeedTarget = speedRef;
                                            GUIData.SpeedActual = MotorSpeedValue;
                                            GUIData.SpeedPeak = MaxSpeedRead;
                                            GUIData.CurrentActual = CurrentValue;
                                            GUIData.CurrentPeak = MaxCurrentRead;
                                            GUIData.Poweractual = PowerValue;
                                            GUIData.PowerUnits = Drive.PowerUnit;
                                            GUIData.Powerpeak = MaxPowerRead;
                                            GUIData.DriveTemperature = driveTemp;
                                            if (ControlMonitor.IsRPM)
                                            {
                                                GUIData.SpeedUnits = WelriVik.Globalisation.Resource.Generic_RPM;
                                            }
                                            else
                                            {
                                                GUIData.SpeedUnits = WelriVik.Globalisation.Resource.Generic_Hz;
                                            }


                                        }
                                        else
                                        {
                                            OptiBus_Get_ParameterMessageReply readMessage = messgaeReply as OptiBus_Get_ParameterMessageReply;
                                            if (readMessage != null)
                                            {
                                                // Only parameter read replies of type 0x07 are used.
                                                // The index pair, checked per drive type, says which
                                                // value the reply holds.
                                                if (readMessage.GetMessageType() == 0x07)
                                                {
                                                    if (((Drive.DriveType == DriveTypeEnum.Edrive) && (readMessage.Index1 == 1) && (readMessage.Index2 == 0)) ||
                                                        ((Drive.DriveType != DriveTypeEnum.Edrive) && (readMessage.Index1 == 1) && (readMessage.Index2 == 1)))
                                                    {
                                                        motorRatedSpeed = ControlMonitor.ConvertInternalSpeedToActual(readMessage.ParameterValue);
                                                        GUIData.SpeedmotorRated = motorRatedSpeed;
                                                    }
                                                    else if (((Drive.DriveType == DriveTypeEnum.Edrive) && (readMessage.Index1 == 8) && (readMessage.Index2 == 0)) ||
                                                        ((Drive.DriveType != DriveTypeEnum.Edrive) && (readMessage.Index1 == 1) && (readMessage.Index2 == 8)))
                                                    {
                                                        // The parameter value is divided by 10 and then
                                                        // doubled. For example, a value of 75 becomes 7.5
                                                        // and gives a rated current of 15.
                                                        double numberOfDp = readMessage.ParameterValue;
                                                        numberOfDp /= 10;

                                                        motorRatedCurrent = numberOfDp * 2;
                                                        GUIData.CurrentMotorRated = motorRatedCurrent;
                                                    }
                                                    else if (((Drive.DriveType == DriveTypeEnum.Edrive) && (readMessage.Index1 == 0) && (readMessage.Index2 == 3)) ||
                                                        ((Drive.DriveType != DriveTypeEnum.Edrive) && (readMessage.Index1 == 0) && (readMessage.Index2 == 4)))
                                                    {
                                                        // Matches the speed reference request queued above
                                                        // (E-drive 0/3, P-drive 0/4).
                                                        speedRef = ControlMonitor.ConvertInternalSpeedToActual(readMessage.ParameterValue);
                                                    }

                                                }
                                            }
                                            else
                                            {
                                                OptiBusErrorMessageReply errorMsg = messgaeReply as OptiBusErrorMessageReply;
                                                if (errorMsg != null)
                                                {
                                                    // Error code 252 stops polling for good. The break
                                                    // leaves the send loop, and the method returns
                                                    // false, which ends the loop in OnAppearing.
                                                    if (errorMsg.ErrorCode == 252)
                                                    {
                                                        continueWithMessages = false;
                                                        break;
                                                    }
                                                    // Other errors are shown as an alert on the main
                                                    // thread when they carry text, and polling
                                                    // continues.
                                                    Device.BeginInvokeOnMainThread(() =>
                                                    {
                                                        if (errorMsg.ErrorMessage != "")
                                                        {
                                                            DisplayAlert(Globalisation.Resource.Generic_ErrorString.ToUpper(),
                                                                errorMsg.ErrorMessage,
                                                                Globalisation.Resource.Generic_OkString);
                                                        }
                                                    });
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                        }
                    }

                    // The screen is refreshed after every message, not once per pass, so values
                    // appear as soon as each reply arrives.
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        UpdateGui();
                    });
                }
                catch (Exception)
                {
                    //we have a bad message, dont break out, carry on.                    
                }

                // The stick lock state is checked after every message, even one that threw. If the
                // stick becomes locked while the controls are unlocked, Lock_Clicked runs and
                // locks them.
                if (isOptiStickLocked != StickLocked)
                {
                    isOptiStickLocked = StickLocked;
                    if (isUnLocked && isOptiStickLocked)
                    {
                        Lock_Clicked(this, new EventArgs());
                    }
                }
            }

            // Clearing drops both the commands sent and the poll requests. The next pass rebuilds
            // the poll requests.
            MessageQueue.Clear();

            // Zero speed counts as forward. While the motor turns, the image follows the sign of
            // the measured speed, and the rotation restarts when the direction changes or the
            // animation has stopped.
            MotorDirection = MotorSpeedValue >= 0;
            var changed = false;
            if (MotorSpeedValue != 0)
            {
                if (MotorDirection && (MotorDirectionImage != "Forward_Black.png"))
                {
                    MotorDirectionImage = "Forward_Black.png";
                    changed = true;
                }

                if (!MotorDirection && (MotorDirectionImage != "Rev_Black.png"))
                {
                    MotorDirectionImage = "Rev_Black.png";
                    changed = true;
                }



                if (changed || !directionRotate.isRunning())
                {
                    directionRotate.Stop();
                    directionRotate.Start(directionImage, MotorDirectionImage, MotorDirectionImage, 50, 10, MotorDirection);
                }

            }
            else
            {
                // At standstill the image shows the direction of speedRef instead, without
                // rotating.
                if ((speedRef >= 0) && (MotorDirectionImage != "Forward_Black.png"))
                {
                    MotorDirectionImage = "Forward_Black.png";
                    changed = true;
                }

                if (speedRef < 0 && (MotorDirectionImage != "Rev_Black.png"))
                {
                    MotorDirectionImage = "Rev_Black.png";
                    changed = true;
                }

                if (changed)
                {
                    directionImage.Source = MotorDirectionImage;
                }


                if (directionRotate.isRunning())
                {
                    directionRotate.Stop();
                }
            }
            // While the countdown is above zero, the control-direction image is left alone and the
            // count drops by one per pass. After a click sets it to 3, the image updates on the
            // fourth pass, when the awaiting flag is also cleared.
            if (directionChangedCountDown == 0)
            {
                // A non-negative speedRef shows "Rev.png" and a negative one shows "Forward.png".
                // The image is set only when it changes.
                ControlDirection = speedRef >= 0;
                if (ControlDirection && (ControlDirectionImage != "Rev.png"))
                {
                    ControlDirectionImage = "Rev.png";
                    DirectionControlImage.Source = ControlDirectionImage;
                }
                if (!ControlDirection && (ControlDirectionImage != "Forward.png"))
                {
                    ControlDirectionImage = "Forward.png";
                    DirectionControlImage.Source = ControlDirectionImage;
                }
                AwaitingDirectionChangedCountDown = false;
            }
            else
            {
                directionChangedCountDown--;
            }
            // The value returned is the same flag that controls the loop in OnAppearing.
            return continueWithMessages;
        }


        /// <summary>
        /// function to look up a trip code text
        /// </summary>
        /// <param name="tripCodeNumber">trip code number</param>
        /// <returns>string of text</returns>
        private string GetTripCode(int tripCodeNumber)
        {
            // Linear search that returns the text of the first entry with a matching key, or an
            // empty string when no entry matches.
            foreach (displayFormatLookupEntry item in Drive.DriveTripCodes)
            {
                if (item.key == tripCodeNumber)
                {
                    return item.text;
                }
            }
            return "";
        }

        /// <summary>
        /// Checks whether the drive can move "in reverse" 
        /// </summary>
        /// <param name="Value">Control Register value from drive</param>
        private void CanGoInReverse(int Value)
        {
            // Updates reversibility from the control value. The button update runs on the main
            // thread, because status replies are handled inside the poll pass.
            ControlMonitor.CanGoInReverse(Value);
            Device.BeginInvokeOnMainThread(() =>
            {
                // While a direction change is pending, the button stays disabled even when
                // reversing is allowed. It is re-enabled only by a later status reply after the
                // countdown has finished.
                if (!AwaitingDirectionChangedCountDown)
                {
                    DirectionControlButton.IsEnabled = isUnLocked && ControlMonitor.isReversable;
                    DirectionControlImage.IsEnabled = isUnLocked && ControlMonitor.isReversable;
                    if (isUnLocked && ControlMonitor.isReversable)
                    {
                        DirectionControlButton.BackgroundColor = Color.Blue;
                    }
                    else
                    {
                        DirectionControlButton.BackgroundColor = Color.FromHex("#FFe5e5e5");
                    }
                }
            });

        }





        /// <summary>
        /// Puts the drive into "controls locked"  state
        /// </summary>
        private void LockControls()
        {
            // Disabling the buttons here also makes Lock_Clicked see the locked state next time,
            // because it infers locking from whether both buttons are enabled.
            ControlButton.IsEnabled = false;
            StopButton.IsEnabled = false;

            StopButton.BackgroundColor = Color.FromHex("#FFe5e5e5");
            ControlButton.BackgroundColor = Color.FromHex("#FFe5e5e5");

            DirectionControlButton.BackgroundColor = Color.FromHex("#FFe5e5e5");
            lockButton.Image = "Monitor_control_Locked.png";
            DriveControlButtons.IsEnabled = false;
            isUnLocked = false;
        }


        /// <summary>
        /// Puts the drive into "controls unlocked" state
        /// </summary>
        private void UnlockControls()
        {
            // isUnLocked is not set here. Lock_Clicked sets it after a successful unlock.
            ControlButton.IsEnabled = true;
            StopButton.IsEnabled = true;
            lockButton.Image = "Monitor_control_unLocked.png";
            DriveControlButtons.IsEnabled = true;

            StopButton.BackgroundColor = Color.FromHex("#FFff0000");
            ControlButton.BackgroundColor = Color.FromHex("#FF00b001"); ;
        }


        /// <summary>
        /// Initiates the button to lock or unlock the drive
        /// </summary>
        /// <param name="sender">Sender.</param>
        /// <param name="e">Event arguments</param>
        async void Lock_Clicked(object sender, EventArgs e)
        {
            // The current state is inferred from the buttons: both enabled means unlocked, so this
            // click locks.
            bool isLocking = ControlButton.IsEnabled && StopButton.IsEnabled;

            bool success = false;
            if (isLocking)
            {
                LockControls();
                success = true;
            }
            else if (!isLocking && !StickLocked && ControlMonitor.isInKeyPadMode)
            {
                // Unlocking needs an unlocked stick, keypad mode and the user's acceptance of a
                // warning. Declining leaves everything locked.
                if (await DisplayAlert(
                    Globalisation.Resource.Generic_Warning.ToUpper(),
                    Globalisation.Resource.monitorAndControl_unlockWarning,
                    Globalisation.Resource.Generic_accept,
                    Globalisation.Resource.Generic_decline))
                {
                    UnlockControls();
                    success = true;
                }
            }
            else if (StickLocked && !isLocking && ControlMonitor.isInKeyPadMode)
            {
                // A locked stick in keypad mode blocks unlocking with an error alert.
                await DisplayAlert(
                    Globalisation.Resource.Generic_ErrorString.ToUpper(),
                    Globalisation.Resource.Generic_OptiStickMustBeUnlocked,
                    Globalisation.Resource.Generic_OkString);
            }
            else if (!ControlMonitor.isInKeyPadMode)
            {
                // Outside keypad mode an error alert is shown instead, and the controls stay
                // locked.
                await DisplayAlert(
                    Globalisation.Resource.Generic_ErrorString.ToUpper(),
                    Globalisation.Resource.OptibusError_0x07,
                    Globalisation.Resource.Generic_OkString);
            }


            // The unlocked flag changes only after a completed lock or an accepted unlock, never
            // after a refusal.
            if (success)
            {
                isUnLocked = !isLocking;
            }
        }

       

        private async void DirectionControl_Clicked(object sender, EventArgs args)
        {
            // The reference is negated to reverse direction. When the direction bit is set it is
            // negated a second time. For example, with speedRef 50 and the bit clear, the internal
            // value for -50 is written; with the bit set, the value for +50 is written.
            int localSpeedRef = -ControlMonitor.ConvertActualSpeedToInternal(speedRef);
            if (!(((driveDigitalInput & 8) == 0 && Drive.DriveType == DriveTypeEnum.Edrive) ||
                ((driveDigitalInput & 2) == 0 && Drive.DriveType == DriveTypeEnum.Pdrive)))
            {
                localSpeedRef = -localSpeedRef;
            }
            // ControlDirection is toggled here at once, but the end of each poll pass recalculates
            // it from speedRef once the countdown reaches zero.
            ControlDirection = !ControlDirection;

            OptiBusMessage message = builder.WriteSpeedReference(Drive.Address, (short)localSpeedRef);
            if (!MessageQueue.Contains(message))
            {
                MessageQueue.Add(message);
            }

            // For three poll passes the direction image is kept and the button stays disabled and
            // grey. This gives the drive time to report the new reference before the page reads
            // the direction back from speedRef.
            directionChangedCountDown = 3;
            AwaitingDirectionChangedCountDown = true;
            DirectionControlButton.IsEnabled = false;
            DirectionControlButton.BackgroundColor = Color.FromHex("#FFe5e5e5");
        }
    }
}
