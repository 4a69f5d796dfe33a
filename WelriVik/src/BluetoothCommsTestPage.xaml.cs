/*
 * Runs a repeatable communications soak test over the app's current connection, sending either to
 * the drive or to the stick, and shows live results on this page. The constructor fills the nested
 * TestingClass with queues of OptiBus messages and subscribes to its events. The Start button runs
 * those queues through TestingClass.RunTest. The events carry their value in the sender argument:
 * counts, the start time, text or a bool, and the handlers copy it into labels. A
 * CancellationTokenSource created for each run is shared by the Stop button, the connection-lost
 * handler and the running loop. The fan button either queues a one-shot message into a running
 * test or sends it at once.
 */
using WelriVik.Communications;
using WelriVik.optibus;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace WelriVik
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class BluetoothCommsTestPage : ContentPage
    {
        /// <summary>
        /// Shared by every Generate method and by the fan button. The messages it builds are stored
        /// by reference in the test lists, so one object may be sent many times.
        /// </summary>
        private readonly OptiBusMessageBuilder _builder = new OptiBusMessageBuilder();
        /// <summary>
        /// Stays null until the first Start press, and each Start replaces it.
        /// App_ConnectionToStickLost uses ?. on it because the connection can drop before any run
        /// has started.
        /// </summary>
        private CancellationTokenSource CancelSource;
        private readonly TestingClass _myTest;
        private readonly string _titleText = "BT Test";
        /// <summary>
        /// Overwritten in the constructor with the drive's address. Only the fan button reads it
        /// afterwards.
        /// </summary>
        private readonly int _address = 1;

        /// <summary>
        /// These mirror the page's switches. RepeatForeverBool is read only when a run starts,
        /// while the other two are also pushed into _myTest as they change.
        /// </summary>
        private bool RepeatForeverBool;
        private bool stopOnError;
        private bool PerformParameterTransfers;

        /// <summary>
        /// true sends the drive message list and false sends the stick list. It is passed to
        /// RunTest at Start, so toggling it during a run has no effect until the next run.
        /// </summary>
        private bool _targetDrive = true;
        /// <summary>
        /// Alternates on every fan click, so the first click sends the fan-on value true.
        /// </summary>
        private bool _turnFanOn = true;

        internal BluetoothCommsTestPage(DriveDetails drive)
        {
            BackgroundColor = Color.Beige;
            InitializeComponent();
            ControlButton.Text = Globalisation.Resource.Generic_Start;
            this.Title = _titleText + " Drive";
            _myTest = new TestingClass(drive) { StopOnError = false,PerformParameterTransfers=false };
            _address = drive.Address;
            _myTest.NumberIncremented += MyTest_NumberIncremented;
            _myTest.StartTime += MyTest_StartTime;
            _myTest.ErrorCountIncremented += MyTest_ErrorCountIncremented;
            _myTest.ParameterInformation += MyTest_ParameterInformation;
            _myTest.LongTask += MyTest_LongTask;
            // The order of these calls is the send order. One drive pass is 100 handshakes x2
            // (200), then 19 display requests x25 (475), then 200 status requests, which is 875
            // messages.
            GenerateHandshakeMsgs(drive.Address, 100);
            GenerateDisplayMsgs(drive.Address);
            GenerateStatusMsgs(drive.Address, 200);
            // Stick messages are queued only for these two connection types. With any other
            // connection the stick list is empty, and a stick-target run makes a single pass over
            // nothing.
            if(App.CommsConnection as OptistickSmart!=null || App.CommsConnection as Optistick2 != null)
            {
                GenerateOptiStickInfoMsgs(100);
            }
            App.OnConnectionToStickLost += App_ConnectionToStickLost;
            // RSSI readings exist only on a BLE connection, so the label stays unchanged
            // otherwise.
            if(App.CommsConnection as BLEDevice is BLEDevice RssiChecker)
            {
                RssiChecker.UpdateRSSI += RssiChecker_UpdateRSSI;
            }
            // Not awaited: the colour loop runs for the life of the page alongside everything
            // else.
            ChangeColor();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Only the static App event is detached here, so a lost connection is no longer routed
            // to this page once it is off screen.
            App.OnConnectionToStickLost -= App_ConnectionToStickLost;
        }

        /// <summary>
        /// Cycled by ChangeColor in this order.
        /// </summary>
        private static readonly Color[] Colors = new[]
        {
            Color.Red, Color.Aqua, Color.Yellow, Color.Green
        };

        /// <summary>
        /// Endless animation that changes the icon colour every 100 ms after an initial 100 ms
        /// wait.
        /// </summary>
        private async void ChangeColor()
        {
            await Task.Delay(TimeSpan.FromMilliseconds(100));

            var i = 0;
            while(true)
            {
                // After Colors[3] is used, i is 4, so it resets before indexing and the sequence
                // goes 0,1,2,3,0.
                if (i > 3)
                {
                    i = 0;
                }
                IconViewmonkey.Foreground = Colors[i++];
                await Task.Delay(TimeSpan.FromMilliseconds(100));
            }
        }

        private void MyTest_LongTask(object sender, EventArgs e)
        {
            // sender is a boxed bool. TestingClass raises true when a parameter transfer starts
            // and false when it ends, fails or the run aborts.
            LongActivity.IsRunning = (bool)sender;
        }

        private void RssiChecker_UpdateRSSI(object sender, EventArgs e)
        {
            // The RSSI event can arrive off the UI thread, so the label update is marshalled.
            // sender is a boxed int.
            Device.BeginInvokeOnMainThread(() =>
            {
                RSSILabel.Text = $"Rssi = {(int)sender}";
            });
        }

        /// <summary>
        /// Builds two special-test-parameter messages that differ only in the second flag. The pair
        /// is queued 50 times, giving 100 alternating drive messages.
        /// </summary>
        private void GenerateOptibusSpecialParam(int address, uint number)
        {
            var specialParamMessages = new List<OptiBusMessage>
            {
                _builder.Optibus_SpecialTestParameter(address, true, false, false, false,false),
                _builder.Optibus_SpecialTestParameter(address, false, false, false, false,false)
            };
            _myTest.AddDriveMessageListToTest(specialParamMessages, 50);
        }

        /// <summary>
        /// Queues the stick version request number times on the stick list, for example 100 from
        /// the constructor.
        /// </summary>
        private void GenerateOptiStickInfoMsgs(uint number)
        {
            _myTest.AddStickMessageToTest(_builder.VersionInformationMessage_Optistick(),number);
        }
        private void SelectTest_Clicked(object sender, EventArgs e)
        {
            // The title reflects the new target. RunTest only picks up the change when the next
            // run starts.
            _targetDrive = !_targetDrive;
            Title = _titleText + (_targetDrive ? "Drive" : "Stick");
        }

        private void MyTest_ParameterInformation(object sender, EventArgs e)
        {
            // sender is the text that TestingClass passed through UpdateParameterInfo.
            MessageData.Text = (string)sender;
        }

        void App_ConnectionToStickLost(object sender, EventArgs e)
        {
            // Cancelling first lets the running loop stop at its next check. The app-level
            // handling is then posted to the main thread because it works with this page.
            CancelSource?.Cancel();
            Device.BeginInvokeOnMainThread(async () =>
            {
                await App.HandleConnectionLost(this);
            });
        }

        private void MyTest_ErrorCountIncremented(object sender, EventArgs e)
        {
            // sender is the cumulative ErrorCount of the current run as a boxed ulong.
            NumberOfErrors.Text = $"{(ulong)sender} Error messages received";
        }

        private void MyTest_StartTime(object sender, EventArgs e)
        {
            TimeStarted.Text = $"Time started: {(DateTime)sender:G}";
        }

        private void MyTest_NumberIncremented(object sender, EventArgs e)
        {
            NumberOfMsgsSent.Text = $"{(ulong)sender} messages sent";
        }

        /// <summary>
        /// Queues the same display-information request Number times, for example 200 from the
        /// constructor.
        /// </summary>
        private void GenerateStatusMsgs(int address, uint Number)
        {
            _myTest.AddDriveMessageToTest(_builder.DisplayInformationRequest(address), Number);
        }

        /// <summary>
        /// Uses request codes 1 through 19, so the list has 19 messages. It is queued 25 times as
        /// whole blocks, which gives 475 messages.
        /// </summary>
        private void GenerateDisplayMsgs(int address)
        {
            var PushDisplayMsg = new List<OptiBusMessage>();
            for (var i = 1; i < 20; i++)
            {
                PushDisplayMsg.Add(_builder.DriveMessageDisplayRequest(address, i));
            }
            _myTest.AddDriveMessageListToTest(PushDisplayMsg, 25);
        }

        /// <summary>
        /// Each handshake gets i, i+5 and i+10; for i=3 that is 3, 8 and 13. The whole list of
        /// Number messages is queued twice.
        /// </summary>
        private void GenerateHandshakeMsgs(int Address, uint Number)
        {
            var HandShakeMessages = new List<OptiBusMessage>();
            for (var i = 0; i < Number; i++)
            {
                HandShakeMessages.Add(_builder.IdHandshakeMessage(Address, i, i + 5, i + 10));
            }
            _myTest.AddDriveMessageListToTest(HandShakeMessages, 2);

        }

        /// <summary>
        /// Runs one test and then fills in the results and re-enables the controls. Button_Clicked
        /// must create CancelSource before calling it. An OptistickSmart connection is unlocked
        /// before any message is sent.
        /// </summary>
        private async Task RunMyTest()
        {
            if (App.CommsConnection is OptistickSmart os)
            {
                await os.RemoteUnlock(this, OptistickSmartRemoteUnLock.UnLock);
            }
            var testStats = await _myTest.RunTest(RepeatForeverBool, CancelSource.Token, _targetDrive);
            TimeEnded.Text = $"Time ended: {testStats.EndTime:G}";
            var elapsedTime = (testStats.EndTime - testStats.StartTime);
            // The rate uses double division. For example, 875 messages over 35 s gives 25. A zero
            // elapsed time gives Infinity, or NaN when nothing was sent.
            var MsgPerSec = (double)testStats.NumberOfMessagesSent / elapsedTime.TotalSeconds;
            TimeSpanLabel.Text = $"{elapsedTime.Days} Days, {elapsedTime.Hours} Hours, {elapsedTime.Minutes} Minutes, {elapsedTime.Seconds} Seconds " +
                $"\r\n \r\n Messages/s: {MsgPerSec}";
            // Shows only the last error recorded. Earlier ones are visible only through the error
            // count.
            if(testStats.ErrorReceived != null)
            {
                MessageData.Text = "Last Error was: " + testStats.ErrorReceived;
            }
            // This runs on both normal completion and cancellation, because RunTest catches its
            // own exceptions. It therefore re-enables the Start button that Stop disabled.
            ControlButton.Text = Globalisation.Resource.Generic_Start;
            ControlButton.IsEnabled = true;
            RepeatForever.IsEnabled = true;
            StopOnError.IsEnabled = true;
            ParamTransfers.IsEnabled = true;
        }

        private void Button_Clicked(object sender, EventArgs e)
        {
            // The button caption doubles as the run state: Start means idle and anything else
            // means running.
            if (ControlButton.Text == Globalisation.Resource.Generic_Start)
            {
                TimeEnded.Text = "";
                TimeSpanLabel.Text = "";
                NumberOfMsgsSent.Text = "";
                TimeStarted.Text = "";
                MessageData.Text = "";
                NumberOfErrors.Text = "";
                // A fresh source for each run, so a token cancelled in an earlier run does not end
                // this one immediately.
                CancelSource = new CancellationTokenSource();
                RepeatForever.IsEnabled = false;
                StopOnError.IsEnabled = false;
                ParamTransfers.IsEnabled = false;
                // Not awaited, so the caption switches to Stop at once while the test runs.
                // RunMyTest restores the controls when it finishes.
                RunMyTest();
                ControlButton.Text = Globalisation.Resource.Generic_Stop;
            }
            else
            {
                // Only requests cancellation. The button stays disabled until RunMyTest finishes
                // unwinding, so a new run cannot start while the old one is still sending.
                // ParamTransfers also stays off until then.
                CancelSource.Cancel();
                ControlButton.IsEnabled = false;
                RepeatForever.IsEnabled = true;
                StopOnError.IsEnabled = true;
                ParamTransfers.IsEnabled = false;
                ControlButton.Text = Globalisation.Resource.Generic_Start;
            }
        }

        void RepeatForever_Toggled(object sender, ToggledEventArgs e)
        {
            // Stored only; it takes effect at the next Start.
            RepeatForeverBool = e.Value;
        }

        void StopOnError_Toggled(object sender, ToggledEventArgs e)
        {
            stopOnError = e.Value;
            // Forwarded straight to the test object, which checks it after each error.
            _myTest.StopOnError = stopOnError;
        }

        void PerformParameterTransfers_Toggled(object sender, ToggledEventArgs e)
        {
            PerformParameterTransfers = e.Value;
            // Forwarded straight to the test object, which checks it after each full drive pass.
            _myTest.PerformParameterTransfers = PerformParameterTransfers;
        }

        /// <summary>
        /// Result of one RunTest call. ErrorReceived holds only the most recent error, and
        /// ErrorCount counts all of them.
        /// </summary>
        private class TestStats
        {
            public ulong NumberOfMessagesSent { get; set; }
            public DateTime StartTime { get; set; }
            public DateTime EndTime { get; set; }
            public bool Pass { get; set; }
            public string ErrorReceived { get; set; }
            public ulong ErrorCount { get; set; }
            public TestStats()
            {
                
            }
           
        }

        /// <summary>
        /// Holds two independent message queues, one for the drive and one for the stick, and sends
        /// one of them in RunTest. It reports progress only through its events, never by touching
        /// the UI directly.
        /// </summary>
        private class TestingClass
        {
            /// <summary>
            /// These lists only grow, and the same message instance may appear in them many times.
            /// </summary>
            private List<OptiBusMessage> MyDriveMessageList;
            private List<OptiBusMessage> MyStickMessageList;

            OptiBusMessageBuilder builder = new OptiBusMessageBuilder();
            DriveDetails Drive;

            public TestingClass( DriveDetails Drive)
            {
                MyDriveMessageList = new List<OptiBusMessage>();
                MyStickMessageList = new List<OptiBusMessage>();
                this.Drive = Drive;
            }
            public bool StopOnError { get; set; }
            public bool PerformParameterTransfers { get; set; }
            /// <summary>
            /// A one-shot message. The drive loop sends it after the next reply, ignores its reply,
            /// counts it and then clears it. The stick loop never looks at it.
            /// </summary>
            public OptiBusMessage InsertMessageIntoList { get; set; }
            public event EventHandler ErrorCountIncremented;
            public event EventHandler NumberIncremented;
            public event EventHandler StartTime;
            public event EventHandler ParameterInformation;
            public event EventHandler LongTask;

            /// <summary>
            /// Appends Msg HowManyTimesToTest times; zero adds nothing. It returns false only if
            /// adding throws.
            /// </summary>
            public bool AddDriveMessageToTest(OptiBusMessage Msg, uint HowManyTimesToTest)
            {
                try
                {
                    for (uint i = 0; i < HowManyTimesToTest; i++)
                    {
                        MyDriveMessageList.Add(Msg);
                    }
                    return true;
                }
                catch
                {
                    return false;
                }
            }
            /// <summary>
            /// Appends the whole list once per repetition, so [A,B] twice becomes A,B,A,B rather
            /// than A,A,B,B.
            /// </summary>
            public bool AddDriveMessageListToTest(List<OptiBusMessage> MsgList, uint HowManyTimesToTest)
            {
                try
                {
                    for (uint i = 0; i < HowManyTimesToTest; i++)
                    {
                        MyDriveMessageList.AddRange(MsgList);
                    }
                    return true;
                }
                catch
                {
                    return false;
                }
            }


            /// <summary>
            /// Same as AddDriveMessageToTest but for the stick queue.
            /// </summary>
            public bool AddStickMessageToTest(OptiBusMessage Msg, uint HowManyTimesToTest)
            {
                try
                {
                    for (uint i = 0; i < HowManyTimesToTest; i++)
                    {
                        MyStickMessageList.Add(Msg);
                    }
                    return true;
                }
                catch
                {
                    return false;
                }
            }
            /// <summary>
            /// Same block-wise repetition as AddDriveMessageListToTest but for the stick queue.
            /// </summary>
            public bool AddStickMessageListToTest(List<OptiBusMessage> MsgList, uint HowManyTimesToTest)
            {
                try
                {
                    for (uint i = 0; i < HowManyTimesToTest; i++)
                    {
                        MyStickMessageList.AddRange(MsgList);
                    }
                    return true;
                }
                catch
                {
                    return false;
                }
            }


            /// <summary>
            /// Each assignment raises NumberIncremented with the new total. A += of a parameter
            /// estimate raises one event, not one per message.
            /// </summary>
            private ulong _NumberOfMsgsSent;
            private ulong NumberOfMsgsSent
            {
                get => _NumberOfMsgsSent; set
                {
                    _NumberOfMsgsSent = value;
                    NumberIncremented?.Invoke(NumberOfMsgsSent, new EventArgs());
                }
            }
            public bool IsRunning { get; set; }


            /// <summary>
            /// Sends the chosen queue until cancelled, until an error with StopOnError set, or
            /// after one pass when RepeatForever is false. It returns the gathered stats.
            /// Cancellation ends the run as a pass; any other exception ends it as a failure.
            /// </summary>
            public async Task<TestStats> RunTest(bool RepeatForever, CancellationToken CT, bool TargetDrive)
            {
                IsRunning = true;
                var ph = new Parameter_Helper();
                // Pass starts false and becomes true only after a full pass or on cancellation.
                TestStats STATS = new TestStats() { StartTime = DateTime.Now, Pass = false };
                StartTime?.Invoke(STATS.StartTime, new EventArgs());
                try
                {
                    NumberOfMsgsSent = 0;
                    OptiBusMessage Reply;
                    // An OptistickSmart is asked for its version first, and this request counts as
                    // a sent message. A locked stick is recorded as an error.
                    if (App.CommsConnection as OptistickSmart != null)
                    {
                        var outgoingMsg1 = builder.VersionInformationMessage_Optistick();
                        Reply = await App.CommsConnection.SendAndReceiveMessage(outgoingMsg1, 1000);
                        NumberOfMsgsSent++;
                        if((Reply as OptiStick_Version_reply).IsLocked)
                        {
                            STATS = HandleError(Globalisation.Resource.Generic_Locked,STATS);
                            if (StopOnError)
                                throw new BadOptiBusMessageException("Optistick locked");
                        }
                    }
                    // do-while guarantees at least one pass even when RepeatForever is false.
                    do
                    {
                        if (TargetDrive)
                        {
                            foreach (var msg in MyDriveMessageList)
                            {
                                Reply = await App.CommsConnection.SendAndReceiveMessage(msg, 1000);
                                // Error replies and null replies count as errors. Handshake,
                                // display and information replies are only turned into text for
                                // the page. Other reply types pass silently.
                                if (Reply as OptiBusErrorMessageReply is OptiBusErrorMessageReply ErrorMessage)
                                {
                                    STATS = HandleError(ErrorMessage.ErrorMessage, STATS);
                                    if (StopOnError)
                                        throw new BadOptiBusMessageException(ErrorMessage.ErrorMessage);
                                }
                                else if (Reply == null)
                                {
                                    STATS = HandleError("Received null message return",STATS);
                                    if (StopOnError)
                                        throw new BadOptiBusMessageException("Received null message return");
                                }
                                else if(Reply as OptiBusIdHandshakeMessageReply is OptiBusIdHandshakeMessageReply handshakemessageReply)
                                {
                                    UpdateParameterInfo($"Device number: {handshakemessageReply.GetDeviceNumber}\r\nRandom Number: {handshakemessageReply.GetRandomNumber}\r\n" +
                                        $"Drive type: {handshakemessageReply.GetDriveType:X4}");
                                }
                                else if (Reply as OptibusDisplayMessageOnDriveReply is OptibusDisplayMessageOnDriveReply displayreply)
                                {
                                    UpdateParameterInfo($"Message code: {displayreply.getMessageCode()}");
                                }
                                else if(Reply as OptiBusInformationMessageReply is OptiBusInformationMessageReply StatusReply)
                                {
                                    UpdateParameterInfo($"Drive temperature: {StatusReply.getDriveTemp()}°C\r\nMotor Speed: {StatusReply.getMotorSpeed()}\r\nSpeed range scaling: " +
                                        $"{StatusReply.getSpeedRangeScaling()}\r\n" +
                                        $"Motor pole pairs: {StatusReply.getMotorPolePairs()}\r\nMotor current: {StatusReply.getMotorCurrent()}\r\nReal time power: {StatusReply.getRealTimePower()}" +
                                        $"\r\nPower unit: {StatusReply.getPowerUnit()}\r\n");
                                }
                                // Cancellation is checked after the reply is handled but before
                                // counting, so the message interrupted by Stop is not added to the
                                // total.
                                CT.ThrowIfCancellationRequested();
                                NumberOfMsgsSent++;
                                if (InsertMessageIntoList != null)
                                {
                                    await App.CommsConnection.SendAndReceiveMessage(InsertMessageIntoList, 1000);
                                    NumberOfMsgsSent++;
                                    InsertMessageIntoList = null;
                                }
                            }

                            // Parameter transfers follow each complete drive pass, so they repeat
                            // on every pass when RepeatForever is set.
                            if (PerformParameterTransfers)
                            {
                                LongTask?.Invoke(true, new EventArgs());
                                UpdateParameterInfo("Reading parameters");
                                var getparams = await ph.CollectParametersFromDrive(Drive, CT, null);
                                if (getparams.Item2)
                                {
                                    ulong count = 0;
                                    // The total is an estimate of messages, not a measured count.
                                    // With bulk transfer it is 13 for an Edrive or 37 otherwise,
                                    // doubled with user defaults, giving 26 or 74. Without bulk
                                    // transfer it is the number of parameters in writable groups.
                                    if (Drive.SupportsBulkTransfer)
                                    {
                                        if (Drive.DriveType == DriveTypeEnum.Edrive)
                                        {
                                            count = 11 + 2;
                                        }
                                        else
                                        {
                                            count = 37;
                                        }
                                        if (Drive.HasUserDefaultValues)
                                        {
                                            count *= 2;
                                        }
                                    }
                                    else
                                    {
                                        foreach (var item in Drive.GroupParameters)
                                        {
                                            if (item.isReadOnlyGroup != true)
                                                count += (ulong)item.driveParams.Count;
                                        }
                                    }
                                    // Reading adds the estimate plus MaxGroupZeroIndex, and a
                                    // successful write adds the estimate again. A bulk non-Edrive
                                    // with user defaults therefore adds 74 + MaxGroupZeroIndex,
                                    // then 74.
                                    NumberOfMsgsSent += count + (ulong)Drive.MaxGroupZeroIndex;
                                    UpdateParameterInfo("Writing parameters");
                                    var upload = await ph.UploadParametersToDrive(getparams.Item1, Drive, null);
                                    // A failed upload is recorded with the message it returned,
                                    // and the busy indicator is cleared before any StopOnError
                                    // abort.
                                    if (!upload.Item1)
                                    {
                                        STATS = HandleError(upload.Item2, STATS);
                                        LongTask?.Invoke(false, new EventArgs());
                                        if (StopOnError)
                                            throw new BadOptiBusMessageException($"Error received");
                                    }
                                    else
                                    {
                                        NumberOfMsgsSent += count;
                                        LongTask?.Invoke(false, new EventArgs());

                                    }
                                }
                                else
                                {
                                    STATS = HandleError("Parameters were not read successfully",STATS);
                                    LongTask?.Invoke(false, new EventArgs());
                                    if (StopOnError)
                                        throw new BadOptiBusMessageException("Could not read parameters");
                                }
                            }
                            // The PLC program is read only when parameter transfers are on and the
                            // drive supports PLC and has a program. 128 is added only when the
                            // read returns a result, and a null result is not recorded as an
                            // error.
                            if(PerformParameterTransfers && Drive.SupportsPLC && Drive.HasPLCProgram)
                            {
                                var plc_helper = new PLC_helper();
                                UpdateParameterInfo("Reading PLC");
                                var result = await plc_helper.ReadPLCFromDrive(Drive.Address,Drive,default);
                                if(result!=null)
                                {
                                    NumberOfMsgsSent += 128;
                                }
                            }
                        }
                        else
                        {
                            // The stick branch handles error and null replies like the drive
                            // branch, but only version replies are displayed.
                            if (MyStickMessageList.Count != 0)
                            {
                                foreach (var msg in MyStickMessageList)
                                {
                                    Reply = await App.CommsConnection.SendAndReceiveMessage(msg, 1000);
                                    if (Reply as OptiBusErrorMessageReply is OptiBusErrorMessageReply ErrorMessage)
                                    {
                                        STATS = HandleError(ErrorMessage.ErrorMessage, STATS);
                                        if (StopOnError)
                                            throw new BadOptiBusMessageException(ErrorMessage.ErrorMessage);
                                    }
                                    else if (Reply == null)
                                    {
                                        STATS = HandleError("Received null message return",STATS);
                                        if (StopOnError)
                                            throw new BadOptiBusMessageException("Received null message return");
                                    }
                                    else if (Reply as OptiStick_Version_reply is OptiStick_Version_reply VersionReply)
                                    {
                                        var txt = $"Software version: {VersionReply.OptistickSoftwareVersion}" +
                                            $"\r\nSoftware revision: {VersionReply.OptistickSoftwareRevision}" +
                                            $"\r\nSerial number: {VersionReply.SerialNumber}";
                                        UpdateParameterInfo(txt);
                                    }
                                    CT.ThrowIfCancellationRequested();
                                    NumberOfMsgsSent++;
                                }
                            }
                            else
                            {
                                // Clears the local copy of the parameter, so an empty stick queue
                                // ends the loop after this pass instead of spinning forever.
                                RepeatForever = false;
                            }
                        }
                        // Set after every completed pass and never reset by recorded errors. A run
                        // with errors but StopOnError off still reports Pass.
                        STATS.Pass = true;
                        
                    }
                    while (RepeatForever);
                }
                catch(OperationCanceledException)
                {
                    LongTask?.Invoke(false, new EventArgs());
                    STATS.Pass = true;
                }
                catch
                {
                    LongTask?.Invoke(false, new EventArgs());
                    STATS.Pass = false;
                }
                // The end time and count are filled in on every exit path before the page reads
                // them.
                STATS.EndTime = DateTime.Now;
                STATS.NumberOfMessagesSent = NumberOfMsgsSent;
                UpdateParameterInfo("Test finished");
                IsRunning = false;
                return STATS;
            }

            /// <summary>
            /// Updates the same stats object that it returns, records the text as the last error,
            /// shows it and raises the new error count.
            /// </summary>
            TestStats HandleError(string ErrorMsg, TestStats Test_Stats)
            {
                Test_Stats.ErrorReceived = ErrorMsg;
                UpdateParameterInfo(ErrorMsg);
                Test_Stats.ErrorCount++;
                ErrorCountIncremented?.Invoke(Test_Stats.ErrorCount, new EventArgs());
                return Test_Stats;
            }

            void UpdateParameterInfo(string information)
            {
                ParameterInformation?.Invoke(information, new EventArgs());
            }
            
        }

        /// <summary>
        /// During a run the message is handed to the test loop, which sends it between drive
        /// messages. Otherwise it is sent directly and the reply is ignored. The fan flag flips
        /// either way, so the next click sends the opposite value.
        /// </summary>
        private async void FANControl_Clicked(object sender, EventArgs e)
        {
            if (_myTest.IsRunning)
            {
                _myTest.InsertMessageIntoList = _builder.Optibus_SpecialTestParameter(_address, false, _turnFanOn, false, false, false);
            }
            else
            {
                await App.CommsConnection.SendAndReceiveMessage(_builder.Optibus_SpecialTestParameter(_address, false, _turnFanOn, false, false, false), 1000);
            }
            _turnFanOn = !_turnFanOn;
        }
    }
}
