/*
 * Runs a repeated communications soak test against a drive or a stick and shows live counts on the
 * page. The constructor fills a nested test runner with drive and stick message lists, wires the
 * runner's events to labels, and starts an icon colour animation. The Start/Stop button creates a
 * cancellation source and launches RunMyTest, which unlocks a smart stick if one is present,
 * awaits TestingClass.RunTest, then writes timing, throughput and last-error results and
 * re-enables the controls. RunTest sends every queued message, reports counts and errors through
 * events whose sender carries the value, and can read and rewrite drive parameters and PLC code,
 * looping while repeat is on. A lost stick connection cancels the run.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WelriVik.optibus;
using Plugin.Connectivity;
using WelriVik.OptibusMessageHelpers;
using WelriVik.Communications;
using WelriVik.Globalisation;

namespace WelriVik.Screens
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BluetoothCommsTestPage : ContentPage
    {
        /// <summary>
        /// Shared by every Generate method and by the fan button, so all test messages come from
        /// one builder instance.
        /// </summary>
        private readonly OptiBusMessageBuilder _builder = new OptiBusMessageBuilder();

        readonly string _titleText = "BT Test";
        /// <summary>
        /// Replaced by the drive's address in the constructor; the fan button uses it to address
        /// its special test parameter message.
        /// </summary>
        readonly int _address = 1;

        /// <summary>
        /// A new source is made on each Start. Stop and the stick-lost handler cancel it, and it
        /// stays null until the first Start.
        /// </summary>
        CancellationTokenSource CancelSource;
        /// <summary>
        /// True runs the drive message list and false runs the stick list. SelectTest_Clicked flips
        /// it, and the value is read only when a run starts.
        /// </summary>
        bool _targetDrive = true;
        bool _turnFanOn = true;
        readonly TestingClass _myTest;

        /// <summary>
        /// Passed by value into RunTest at Start, so toggling the switch during a run does not
        /// change that run.
        /// </summary>
        bool RepeatForeverBool;
        /// <summary>
        /// These two fields mirror the switches, but RunTest reads the runner's own properties,
        /// which the toggle handlers set directly.
        /// </summary>
        bool stopOnError;
        bool PerformParameterTransfers;

        internal BluetoothCommsTestPage(DriveDetails drive)
        {
            

            BackgroundColor = Color.Beige;
           

            InitializeComponent();

            ControlButton.Text = Resource.Generic_Start;

            Title = _titleText + " Drive";

            // Both runner flags start off here. The toggle handlers overwrite them later.
            _myTest = new TestingClass(drive) { StopOnError = false, 
                PerformParameterTransfers = false };
            _address = drive.Address;

            // Each runner event carries its payload in the sender argument, and the handlers cast
            // it to ulong, DateTime, string or bool. Whatever is raised must match those casts.
            _myTest.NumberIncremented += MyTest_NumberIncremented;
            _myTest.StartTime += MyTest_StartTime;
            _myTest.ErrorCountIncremented += MyTest_ErrorCountIncremented;
            _myTest.ParameterInformation += MyTest_ParameterInformation;
            _myTest.LongTask += MyTest_LongTask;

            // Builds the drive list per pass in this order: 100 handshakes appended twice (200),
            // 19 display requests appended 25 times (475), and 200 status requests, for 875
            // messages in all.
            GenerateHandshakeMsgs(drive.Address, 100u);
            GenerateDisplayMsgs(drive.Address);
            GenerateStatusMsgs(drive.Address, 200u);
            // The stick list is filled only for these two stick types. With any other connection
            // it stays empty, and a stick-target run ends after one pass that sends nothing.
            if (App.CommsConnection is OptistickSmart || App.CommsConnection is Optistick2)
                GenerateOptiStickInfoMsgs(100u);

            App.OnConnectionToStickLost += App_ConnectionToStickLost;

            // RSSI readings reach the page only when the connection is a BLE device.
            if (App.CommsConnection is BLEDevice btdevice)
                btdevice.UpdateRSSI += RssiChecker_UpdateRSSI;

            // Not awaited. The animation runs in the background for as long as its loop continues.
            ChangeColor();


        }

        /// <summary>
        /// Four colours that ChangeColor cycles through on the icon.
        /// </summary>
        private static readonly Color[] Colors = new Color[4]
        {
            Color.Red,
            Color.Aqua,
            Color.Yellow,
            Color.Green
        };

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Only the stick-lost subscription is removed here.
            App.OnConnectionToStickLost -= App_ConnectionToStickLost;
        }

        private async void ChangeColor()
        {
            // The loop has no exit condition. The index runs 0, 1, 2, 3 and then resets to 0, so
            // it never reaches Colors[4].
            await Task.Delay(TimeSpan.FromMilliseconds(100.0));
            int currentColorCounter = 0;
            while (true)
            {
                if (currentColorCounter > 3)
                    currentColorCounter = 0;
                IconViewmonkey.Foreground = Colors[currentColorCounter++];
                await Task.Delay(TimeSpan.FromMilliseconds(100.0));
            }
            
        }
        private void MyTest_LongTask(object sender, EventArgs e)
        {
            // The sender is a bool: true when a parameter transfer begins and false when it ends,
            // fails or the run stops.
            LongActivity.IsRunning=((bool)sender);
        }

        void RssiChecker_UpdateRSSI(object sender, EventArgs e)
        {
            // The label update is posted to the main thread, and the sender holds the RSSI value
            // as an int.
            Device.BeginInvokeOnMainThread(()=>
           {
               RSSILabel.Text = string.Format("Rssi = {0}", (int)sender);

           });
        }

      
        /// <summary>
        /// Builds two special-test-parameter messages that differ only in the second argument and
        /// appends the pair 50 times, which gives 100 alternating drive messages.
        /// </summary>
        void GenerateOptibusSpecialParam(int address, uint number)
        {
            List<OptiBusMessage> lst = new List<OptiBusMessage>()
            {
               _builder.Optibus_SpecialTestParameter(address,true,false,false,false,false),
                _builder.Optibus_SpecialTestParameter(address,false,false,false,false,false)

            };

            _myTest.AddDriveMessageListToTest(lst, 50);

        }

        void GenerateOptiStickInfoMsgs(uint number)
        {

            // Queues the same stick version request number times, for example 100 copies from the
            // constructor.
            _myTest.AddStickMessageToTest(_builder.VersionInformationMessage_Optistick(), number);
        }

        void SelectTest_Clicked(object sender, EventArgs e)
        {
            // Changes only the target and the title. The next Start passes the new target to
            // RunTest.
            _targetDrive = !_targetDrive;
            Title = _titleText + (_targetDrive ? "Drive" : "Stick");
        }

        private void MyTest_ParameterInformation(object sender, EventArgs e)
        {
            MessageData.Text = (string)sender;

        }

        private void App_ConnectionToStickLost(object sender, EventArgs e)
        {
            // Requests cancellation of any running test. The null-conditional covers the case
            // where no run has ever started.
            CancelSource?.Cancel();
            // Handing off to the app's connection-lost handling is awaited on the main thread.
            Device.BeginInvokeOnMainThread(async () => { await App.HandleConnectionLost(this); });
        }

        private void MyTest_ErrorCountIncremented(object sender, EventArgs e)
        {

            // The sender is the runner's running error count as a ulong.
            NumberOfErrors.Text = (string.Format("{0} Error messages received", (ulong)sender));
        }

        private void MyTest_StartTime(object sender, EventArgs e)
        {
            TimeStarted.Text = (string.Format("Time started: {0:G}", (DateTime)sender));
        }

        private void MyTest_NumberIncremented(object sender, EventArgs e)
        {
            NumberOfMsgsSent.Text = (string.Format("{0} messages sent", (ulong)sender));
        }

        void GenerateStatusMsgs(int address, uint Number)
        {
            // One display information request queued Number times.
            _myTest.AddDriveMessageToTest(_builder.DisplayInformationRequest(address), Number);
        }

        void GenerateDisplayMsgs(int address)
        {
            List<OptiBusMessage> lst = new List<OptiBusMessage>();
            // i runs from 1 to 19, so 19 distinct display requests are built.
            for (int i = 1; i < 20; i++)
            {
                lst.Add(_builder.DriveMessageDisplayRequest(address, i));

            }

             _myTest.AddDriveMessageListToTest(lst, 25);

        }

        void GenerateHandshakeMsgs(int Address, uint Number)

        {
            List<OptiBusMessage> Lst = new List<OptiBusMessage>();

            // Each index gives distinct fields: for example, i = 3 produces 3, 8 and 13.
            for (int i = 0; i < Number; i++)

            {
                Lst.Add(_builder.IdHandshakeMessage(Address, i, i + 5, i + 10));

            }

            // The whole list is appended twice, so the order is handshake 0 to 99 and then 0 to 99
            // again.
            _myTest.AddDriveMessageListToTest(Lst, 2);

        }
        async Task RunMyTest()

        {

            // A smart stick is asked to unlock before the test starts.
            if (App.CommsConnection is OptistickSmart stick)
                await stick.RemoteUnlock(this, OptistickSmartRemoteUnLock.UnLock);

            // CancelSource must already exist; Button_Clicked creates it before calling this
            // method.
            TestStats results = await _myTest.RunTest(RepeatForeverBool,CancelSource.Token, _targetDrive);

            TimeEnded.Text = string.Format("Time ended: {0:G}", results.EndTime);

            TimeSpan timeSpan = results.EndTime - results.StartTime;

            // The division is in doubles. For example, 875 messages over 50 seconds gives 17.5,
            // and a zero span yields Infinity or NaN rather than an exception.
            var msgsPerSecond = results.NumberOfMessagesSent/timeSpan.TotalSeconds;

            TimeSpanLabel.Text = string.Format("{0} Days, {1} Hours, {2} Minutes, {3} Seconds" +
                "\r\n \r\n Messages/s: {4}", timeSpan.Days, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds,msgsPerSecond);

            // Only the most recent error text is kept in the results. The count is shown
            // separately.
            if (results.ErrorReceived != null)

            { MessageData.Text = "Last Error was: " + results.ErrorReceived; }

            // Restoring the controls here also completes a Stop, because the Stop branch leaves
            // ControlButton disabled.
            ControlButton.Text = Resource.Generic_Start;
            ControlButton.IsEnabled = true;
            RepeatForever.IsEnabled = true;
            StopOnError.IsEnabled = true;
            ParamTransfers.IsEnabled = true;
        }

        void Button_Clicked(object sender, EventArgs e)
        {
            // Whether to start or stop is decided from the button's current text, compared against
            // the localized Start string.
            if (ControlButton.Text == Resource.Generic_Start)
            {
                TimeEnded.Text = "";
                TimeSpanLabel.Text = "";
                NumberOfMsgsSent.Text = "";
                TimeStarted.Text = "";
                MessageData.Text = "";
                NumberOfErrors.Text = "";
                // A fresh source for each run, so an earlier cancellation cannot cancel the new
                // run.
                CancelSource = new CancellationTokenSource();
                RepeatForever.IsEnabled = false;
                StopOnError.IsEnabled = false;
                ParamTransfers.IsEnabled = false;
                // Not awaited. It returns at its first await, so the button switches to Stop
                // immediately while the test continues.
                RunMyTest();

                ControlButton.Text = Resource.Generic_Stop;
            }
            else
            {
                // Stopping only requests cancellation; the running test finishes its current
                // message, and RunMyTest later re-enables the button and all switches and writes
                // the results.
                CancelSource.Cancel();
                ControlButton.IsEnabled = false;
                RepeatForever.IsEnabled = true;
                StopOnError.IsEnabled = true;
                ParamTransfers.IsEnabled = false;
                ControlButton.Text = Resource.Generic_Start;

            }
        }

        void RepeatForever_Toggled(object sender, ToggledEventArgs e)
        {
            // Only stored here. The value takes effect at the next Start.
            RepeatForeverBool = e.Value;
        }

        void StopOnError_Toggled(object sender, ToggledEventArgs e)
        {
            stopOnError = e.Value;
             // Written straight into the runner, so it applies to the next error even during a
             // run.
             _myTest.StopOnError = stopOnError;
        }

        void PerformParameterTransfers_Toggled(object sender, ToggledEventArgs e)
        {
            PerformParameterTransfers = e.Value;
            // Also written into the runner. RunTest checks it after each full pass of the drive
            // list.
            _myTest.PerformParameterTransfers = PerformParameterTransfers;
        }

        async void FANControl_Clicked(object sender, EventArgs e)
        {


            // While a test is running, the message is handed to the runner, which sends it after
            // the current message. Otherwise it is sent directly with a 1000 ms timeout.
            if (_myTest.IsRunning)
                _myTest.InsertMessageIntoList = _builder.Optibus_SpecialTestParameter(_address, false, _turnFanOn, false, false, false);
            else
                await App.CommsConnection.SendAndReceiveMessage(_builder.Optibus_SpecialTestParameter(_address, false, _turnFanOn, false, false, false), 1000);

            // The flag alternates, so the first click sends true, the next sends false, and so on.
            // It flips even when sending is deferred to the runner.
            _turnFanOn = !_turnFanOn;

        }

        /// <summary>
        /// Holds the queued message lists and runs the send loop, reporting progress only through
        /// its events so it never touches page controls itself.
        /// </summary>
        class TestingClass

        {
            /// <summary>
            /// Repeats are stored as the same message object added many times.
            /// </summary>
            private List<OptiBusMessage> MyDriveMessageList;
            private List<OptiBusMessage> MyStickMessageList;

            public bool StopOnError { get; set; }

            public bool PerformParameterTransfers { get; set; }

            public OptiBusMessage InsertMessageIntoList { get; set; }

            DriveDetails Drive;
            public TestingClass(DriveDetails Drive)

            {
                MyDriveMessageList = new List<OptiBusMessage>();

                MyStickMessageList = new List<OptiBusMessage>();

                this.Drive = Drive;
            }

            public bool AddDriveMessageToTest(OptiBusMessage Msg, uint HowManyTimesToTest)

            {
                // Any exception returns false. Messages already added before the failure stay in
                // the list.
                try
                {
                    for (uint i = 0; i < HowManyTimesToTest; i++)
                    {
                        MyDriveMessageList.Add(Msg);

                    }

                    return true;
                }

                catch { return false; }

            }

            /// <summary>
            /// Appends the whole list HowManyTimesToTest times: for example, [A, B] three times
            /// gives A, B, A, B, A, B.
            /// </summary>
            public bool AddDriveMessageListToTest(List<OptiBusMessage> MsgList, uint HowManyTimesToTest)

            {

                try

                {
                    for (uint i = 0; i < HowManyTimesToTest; i++)

                    { MyDriveMessageList.AddRange(MsgList); }

                    return true;
                }

                catch { return false; }

            }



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

                catch { return false; }

            }

            public bool AddStickMessageListToTest(List<OptiBusMessage> MsgList, uint HowManyTimesToTest)
            {


                try
                {
                    for (uint i = 0; i < HowManyTimesToTest; i++)
                    { MyStickMessageList.AddRange(MsgList); }
                    return true;
                }

                catch { return false; }

            }

            ulong _NumberOfMsgsSent;

            /// <summary>
            /// Every assignment, including ++, += and the reset to 0, raises NumberIncremented with
            /// the new total as the sender.
            /// </summary>
            ulong NumberOfMsgsSent
            {


                set
                {
                    _NumberOfMsgsSent = value;

                    NumberIncremented?.Invoke(NumberOfMsgsSent, new EventArgs());
                }
                get
                {
                    return _NumberOfMsgsSent;
                }
            }

            /// <summary>
            /// True for the whole of RunTest. The fan button reads it to decide between inserting
            /// and sending directly.
            /// </summary>
            public bool IsRunning { get; set; }

            OptiBusMessageBuilder builder = new OptiBusMessageBuilder();

            public event EventHandler ErrorCountIncremented;
            public event EventHandler NumberIncremented;
            public event EventHandler StartTime;
            public event EventHandler ParameterInformation;
            public event EventHandler LongTask;

            /// <summary>
            /// Sends the selected list once or repeatedly, until the pass ends, cancellation is
            /// requested or an error occurs with StopOnError set. It always returns statistics
            /// rather than throwing.
            /// </summary>
            public async Task<TestStats> RunTest(bool RepeatForever, CancellationToken CT, bool TargetDrive)
            {
                IsRunning = true;

                Parameter_Helper PH = new Parameter_Helper();

                // TestStats is a class, so HandleError changes this same instance and hands it
                // back.
                TestStats STATS = new TestStats { StartTime = DateTime.Now,Pass = false };
                StartTime?.Invoke(STATS.StartTime, new EventArgs());
                try

                {
                    // The reset fires the event, so the page shows 0 messages at the start.
                    NumberOfMsgsSent = 0;


                    // The lock check runs once per run, not once per pass, and counts as one sent
                    // message.
                    if (App.CommsConnection is OptistickSmart)
                    {



                        var test = builder.VersionInformationMessage_Optistick();

                        test = await App.CommsConnection.SendAndReceiveMessage(test, 1000);
                        NumberOfMsgsSent++;


                        // A locked stick records an error. Unless StopOnError is set, the run
                        // continues anyway.
                        if ((test as OptiStick_Version_reply).IsLocked)
                        {
                            STATS = HandleError(Resource.Generic_Locked, STATS);

                            if (StopOnError)
                                throw new BadOptiBusMessageException("Optistick locked");

                        }

                    }

                    do
                    {


                        if (TargetDrive)

                        {

                            foreach (OptiBusMessage msg in MyDriveMessageList)

                            {

                                // Each reply is sorted into one of three cases: an error reply, a
                                // null reply, or a known reply type whose fields are shown on the
                                // page.
                                var ReceivedMsg = await App.CommsConnection.SendAndReceiveMessage(msg, 1000);

                                if (ReceivedMsg is OptiBusErrorMessageReply error)
                                {
                                    STATS = HandleError(error.ErrorMessage, STATS);

                                    if (StopOnError)
                                        throw new BadOptiBusMessageException(error.ErrorMessage);
                                }

                                else if (ReceivedMsg == null)

                                {
                                    STATS = HandleError("Received null message return", STATS);

                                    if (StopOnError)
                                        throw new BadOptiBusMessageException("Received null message return");


                                }

                                else

                                {

                                    if (ReceivedMsg is OptiBusIdHandshakeMessageReply)

                                    {

                                        OptiBusIdHandshakeMessageReply Return = ReceivedMsg as OptiBusIdHandshakeMessageReply;

                                        UpdateParameterInfo(string.Format("Device number: {0}\r\nRandom Number: {1}\r\nDrive type: {2}", Return.GetDeviceNumber, Return.GetRandomNumber, Return.GetDriveType.ToString("X4")));

                                    }


                                    else if (ReceivedMsg is OptibusDisplayMessageOnDriveReply)

                                    {
                                        OptibusDisplayMessageOnDriveReply Return = ReceivedMsg as OptibusDisplayMessageOnDriveReply;

                                        UpdateParameterInfo(string.Format("Message code: {0}", Return.getMessageCode()));
                                    }

                                    else if (ReceivedMsg is OptiBusInformationMessageReply)

                                    {
                                        OptiBusInformationMessageReply Return = ReceivedMsg as OptiBusInformationMessageReply;

                                        UpdateParameterInfo(string.Format("Drive temperature: {0}°C\r\nMotor Speed: {1}\r\nSpeed range scaling: {2}" +
                                            "\r\nMotor pole pairs: {3}\r\nMotor current: {4}\r\nReal time power: {5}\r\nPower unit: {6}\r\n", Return.getDriveTemp(), Return.getMotorSpeed(),
                                            Return.getSpeedRangeScaling(), Return.getMotorPolePairs(), Return.getMotorCurrent(), Return.getRealTimePower(), Return.getPowerUnit()));


                                    }




                                }

                                // Cancellation is checked after the reply is handled but before
                                // counting, so the message in flight at Stop is not counted.
                                CT.ThrowIfCancellationRequested();


                                NumberOfMsgsSent++;

                                // The inserted message's reply is not checked. It counts as one
                                // message and is cleared so that it is sent only once.
                                if (InsertMessageIntoList != null)

                                {
                                    await App.CommsConnection.SendAndReceiveMessage(InsertMessageIntoList, 1000);
                                    NumberOfMsgsSent++;
                                    InsertMessageIntoList = null;

                                }

                            }
                            // Runs once per pass, after the whole drive list has been sent.
                            if (PerformParameterTransfers)

                            {
                                LongTask?.Invoke(true, new EventArgs());

                                UpdateParameterInfo("Reading parameters");
                                // The token is passed here, so Stop can interrupt the parameter
                                // read.
                                Tuple<DriveDetails, bool> ParametersRead = await PH.CollectParametersFromDrive(Drive, CT, null);


                                if (ParametersRead.Item2)

                                {
                                    ulong parameterMessageCount = 0;

                                    // The message count is an estimate from the drive's
                                    // properties, not a tally of actual sends.
                                    if (Drive.SupportsBulkTransfer)

                                    {

                                        // For example, a bulk-capable drive that is not an Edrive
                                        // with user defaults gives 37 × 2 = 74.
                                        if (Drive.DriveType == DriveTypeEnum.Edrive)
                                            parameterMessageCount += 13;
                                        else
                                            parameterMessageCount += 37;

                                        if(Drive.HasUserDefaultValues)
                                            parameterMessageCount*=2;
                                    }

                                    else

                                    {
                                        foreach (ParameterGroup grp in Drive.GroupParameters)

                                        {

                                            // Without bulk transfer, the count is the sum of
                                            // parameters in the writable groups only.
                                            if (!grp.isReadOnlyGroup)
                                                parameterMessageCount += (ulong)grp.driveParams.Count;

                                        }
                                    }
                                        // MaxGroupZeroIndex is added only for the read. Continuing
                                        // the example with MaxGroupZeroIndex = 10, the read adds
                                        // 84.
                                        NumberOfMsgsSent += parameterMessageCount+ (ulong)Drive.MaxGroupZeroIndex;

                                        UpdateParameterInfo("Writing parameters");

                                        // Writes the values just read back to the same drive. No
                                        // token is passed, so Stop cannot interrupt the write.
                                        var success = await PH.UploadParametersToDrive(ParametersRead.Item1, Drive, null);

                                        if (!success.Item1)
                                        {

                                            STATS = HandleError(success.Item2, STATS);
                                            LongTask?.Invoke(false, new EventArgs());
                                            if (StopOnError)
                                                throw new BadOptiBusMessageException("Error received");

                                        }

                                        else
                                        {
                                            // The write is counted with the same parameterMessageCount
                                            // used for the read, so a successful round trip adds 2
                                            // × parameterMessageCount + MaxGroupZeroIndex in total.
                                            NumberOfMsgsSent += parameterMessageCount;
                                            LongTask?.Invoke(false, new EventArgs());
                                        }
                                    





                                    } 

                                else

                                {
                                    STATS = HandleError("Parameters were not read successfully", STATS);
                                    LongTask?.Invoke(false, new EventArgs());
                                    if (StopOnError)
                                        throw new BadOptiBusMessageException("Could not read parameters");

                                }
                            }

                            // The PLC read still runs after a parameter-transfer error when
                            // StopOnError is off. It uses CancellationToken.None, so Stop takes
                            // effect only at the next message check.
                            if ((PerformParameterTransfers)
                                &&(Drive.SupportsPLC)&&(Drive.HasPLCProgram))
                            {
                                PLC_helper PLC_help = new PLC_helper();
                                UpdateParameterInfo("Reading PLC");
                                var Code= await PLC_help.ReadPLCFromDrive(Drive.Address, Drive, CancellationToken.None);
                                // A successful PLC read adds a flat 128 to the count.
                                if (Code!=null)
                                    NumberOfMsgsSent += 128;
                            }
                        
                        }


                        else if (MyStickMessageList.Count != 0)
                        {

                            // In the stick branch, only version replies are shown on the page;
                            // other reply types are simply counted.
                            foreach (OptiBusMessage msg in MyStickMessageList)

                            {

                                var ReceivedMsg = await App.CommsConnection.SendAndReceiveMessage(msg, 1000);

                                if (ReceivedMsg is OptiBusErrorMessageReply error)
                                {
                                    STATS = HandleError(error.ErrorMessage, STATS);

                                    if (StopOnError)
                                        throw new BadOptiBusMessageException(error.ErrorMessage);
                                }

                                else if (ReceivedMsg == null)

                                {
                                    STATS = HandleError("Received null message return", STATS);

                                    if (StopOnError)
                                        throw new BadOptiBusMessageException("Received null message return");


                                }

                                else

                                {
                                    if (ReceivedMsg is OptiStick_Version_reply)

                                    {
                                        OptiStick_Version_reply Return = ReceivedMsg as OptiStick_Version_reply;
                                        string versionInformation = string.Format("Software version: {0}\r\nSoftware revision: {1}\r\nSerial number: {2}",
                                          Return.OptistickSoftwareVersion, Return.OptistickSoftwareRevision, Return.SerialNumber);
                                        UpdateParameterInfo(versionInformation);


                                    }

                                }

                                CT.ThrowIfCancellationRequested();


                                NumberOfMsgsSent++;
                            }




                        }

                        else

                        {
                            // With the stick as target and no stick messages queued, clearing the
                            // flag ends the do-while after this single pass.
                            RepeatForever = false;
                        }
                        // Set after every completed pass, so errors that did not stop the run
                        // still leave Pass true while ErrorCount grows.
                        STATS.Pass = true;



                    } while (RepeatForever);

                }
                catch (OperationCanceledException)
                {
                    LongTask?.Invoke(false, new EventArgs());
                    // A Stop counts as a pass. The spinner is turned off in case cancellation
                    // arrived during a parameter transfer.
                    STATS.Pass = true;

                }

                catch (Exception) {
                    LongTask?.Invoke(false, new EventArgs());
                    // Any other exception, including the ones thrown when StopOnError is set,
                    // marks the run as failed.
                    STATS.Pass = false;




                }



                // Reached on every exit path, so the end time and message total are always filled
                // in.
                STATS.EndTime = DateTime.Now;

                STATS.NumberOfMessagesSent = NumberOfMsgsSent;


                // This overwrites the last information text. RunMyTest may then replace it with
                // the last error.
                UpdateParameterInfo("Test finished");

                IsRunning = false;

                return STATS;


            }

            /// <summary>
            /// Records the error text, increments the count, and raises both the information event
            /// and the error-count event, with the new count as the sender.
            /// </summary>
            private TestStats HandleError(string ErrorMsg, TestStats Test_Stats)

            {
                Test_Stats.ErrorReceived = ErrorMsg;
                UpdateParameterInfo(ErrorMsg);
                Test_Stats.ErrorCount++;
                ErrorCountIncremented?.Invoke(Test_Stats.ErrorCount, new EventArgs());

                return Test_Stats;
            }

            private void UpdateParameterInfo(string information)
            {
               
                    ParameterInformation?.Invoke(information, new EventArgs());
            }
            
        }

        /// <summary>
        /// Plain results holder filled by RunTest and read by RunMyTest. ErrorReceived stays null
        /// when no error occurred.
        /// </summary>
        class TestStats

        {
            public  TestStats ()
            {
                
                
            }
            public ulong NumberOfMessagesSent { get; set; }
            public DateTime StartTime { get; set; }

            public DateTime EndTime { get; set; }
            public bool Pass { get; set; }

            public string ErrorReceived { get; set; }

            public ulong ErrorCount { get; set; }

        }
    }
}
