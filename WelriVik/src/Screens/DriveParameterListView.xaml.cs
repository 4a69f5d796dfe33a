/*
 * Shows the parameters of one drive group as a list and, while online, keeps polling the drive for
 * the values of the rows now on screen. The list's item appearing and disappearing handlers keep a
 * locked list of visible parameters. A background loop, started 1.5 s after the page appears,
 * copies that list, builds read requests, sends them as one batch and writes the replies back into
 * the parameter objects. Leaving the page, opening the editor or losing a connection clears a
 * shared flag that ends the loop, and OnAppearing sets it again and starts a new loop. The static
 * Parameters collection is refilled when the page is built, and again when the drive's visibility
 * setting or ForceListRefresh asks for it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using NLog;
using WelriVik.Globalisation;
using WelriVik.optibus;
using WelriVik.Parameter;
using Xamarin.Forms;

namespace WelriVik.Screens
{
    public partial class DriveParameterListView : BackButtonInterceptedContentPage
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        private readonly DriveDetails _drive;
        private readonly ParameterGroup _groupUsed;
        private readonly bool _isOffline;
        /// <summary>
        /// Rows currently visible in the list: changed by the item handlers and read by UpdateTask
        /// on another thread, so both sides lock on this list.
        /// </summary>
        private readonly List<Parameter.Parameter> _updateList = new List<Parameter.Parameter>();
        private readonly OptiBusMessageBuilder _builder = new OptiBusMessageBuilder();
        /// <summary>
        /// Shared by every instance of this page: SetupParameters clears and refills it, so
        /// building another group's page replaces this content.
        /// </summary>
        public static ParameterCollection Parameters = new ParameterCollection();
        /// <summary>
        /// Read only in OnAppearing, where true rebuilds the list every time the page appears.
        /// </summary>
        public static bool ForceListRefresh = false;
        /// <summary>
        /// Loop condition for UpdateTask; cleared by OnDisappearing, both connection-lost handlers
        /// and OnItemSelect, and set again in OnAppearing.
        /// </summary>
        private bool _continueCheckingBtComms = true;
        /// <summary>
        /// The constructor already subscribes the item handlers, so the first OnAppearing must not
        /// add them a second time.
        /// </summary>
        private bool _firstRun = true;
        /// <summary>
        /// The drive's VisibleSetEnabled value the list was last built with.
        /// </summary>
        private bool _parameterVisability;
        /// <summary>
        /// Position of the shown group in the drive's group list, used by UpdateTask to choose
        /// which reply index holds the parameter number.
        /// </summary>
        private int _groupIndex;
        /// <summary>
        /// Last row opened for editing; OnAppearing scrolls back to it.
        /// </summary>
        private Parameter.Parameter _scrollBackToThisParameterAfterEditing;

        /// <summary>
        /// Create the view to display the parameters of a group and their values 
        /// </summary>
        internal DriveParameterListView(ParameterGroup item, DriveDetails drive, bool isOffline)
        {
            NavigationPage.SetBackButtonTitle(this, Resource.generic_back);
            _groupUsed = item;
            _drive = drive;
            // Removes each angle-bracket tag separately (non-greedy match), then trims and
            // uppercases, e.g. "<b>Motor</b> setup " gives "MOTOR SETUP".
            Title = Regex.Replace(item.groupName, @"<.*?>", string.Empty).Trim().ToUpper();
            _isOffline = isOffline;


            InitializeComponent();

            if (EnableBackButtonOverride)
            {
                CustomBackButtonAction = async () => await Navigation.PopAsync();
            }

            // Subscribed here for the first showing; later showings subscribe in OnAppearing after
            // OnDisappearing removed them.
            parameterView.ItemAppearing += ParameterView_ItemAppearing;
            parameterView.ItemDisappearing += ParameterView_ItemDisappearing;

            SetupParameters();

            driveHeaderControl.SetupDriveHeader(_drive, App.CommsConnection);
            _parameterVisability = _drive.VisibleSetEnabled;
            BackgroundColor = App.ListViewColour.BorderColor;

            parameterView.BackgroundColor = App.CompanyColour.DarkOnLight.BackGround;
        }

        private void SetupParameters()
        {
            int groupNumberToShow = _groupUsed.groupNumber;


            if (Parameters == null)
            {
                Parameters = new ParameterCollection();
            }
            else
            {
                Parameters.Clear();
            }


            // The group must be in the drive's list: with no match indexCounter ends equal to the
            // group count and the indexing below throws.
            int indexCounter = 0;
            foreach (ParameterGroup groupChecker in _drive.GroupParameters)
            {
                if (groupChecker.groupNumber == groupNumberToShow)
                {
                    break;
                }

                indexCounter++;
            }

            _groupIndex = indexCounter;
            foreach (Parameter.Parameter parameter in _drive.GroupParameters[indexCounter].driveParams)
            {
                // Only parameters whose own group number matches are listed; a composite is
                // replaced by its sub-parameters.
                if (parameter.GroupNumber == groupNumberToShow)
                {
                    ParamStyleEnum currentStyle = ParamStyleEnum.Light;
                    // Style follows the list length at that moment, even for Light and odd for
                    // Dark, and currentStyle is not reset between sub-parameters: a composite of
                    // three visible sub-params added at count 0 gives Light, Dark, Dark. Hidden
                    // parameters still get a style but do not change the count.
                    if (parameter is CompositeParameter composite)
                    {
                        foreach (Parameter.Parameter subParam in composite.SubParams)
                        {
                            if (Parameters.Count % 2 != 0)
                            {
                                currentStyle = ParamStyleEnum.Dark;
                            }

                            subParam.ParamStyle = currentStyle;
                            if (subParam.ShowParameter)
                            {
                                Parameters.Add(subParam);
                            }
                        }
                    }
                    else
                    {
                        if (Parameters.Count % 2 != 0)
                        {
                            currentStyle = ParamStyleEnum.Dark;
                        }

                        parameter.ParamStyle = currentStyle;
                        if (parameter.ShowParameter)
                        {
                            Parameters.Add(parameter);
                        }
                    }
                }
            }
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Sends the "ReloadToolbar" message with true each time the page appears.
            MessagingCenter.Send<object, bool>(this, "ReloadToolbar", true);

            // Rebuilds when the visibility setting changed since the last build, for example in
            // the editor, or when a refresh is forced.
            if (_parameterVisability != _drive.VisibleSetEnabled || ForceListRefresh)
            {
                SetupParameters();
                _parameterVisability = _drive.VisibleSetEnabled;
            }

            // Each appearance adds one pair; OnDisappearing removes them again.
            App.OnConnectionToStickLost += App_ConnectionToStickLost;
            App.OnConnectionToDriveLost += App_OnConnectionToDriveLost;
            // Must be true before the new loop starts, since leaving or opening the editor cleared
            // it.
            _continueCheckingBtComms = true;

            driveHeaderControl.SetupDriveHeader(_drive, App.CommsConnection);
            driveHeaderControl.InitialiseActionListeners();

            if (_firstRun)
            {
                _firstRun = false;
            }
            else
            {
                parameterView.ItemAppearing += ParameterView_ItemAppearing;
                parameterView.ItemDisappearing += ParameterView_ItemDisappearing;
            }

            if (_scrollBackToThisParameterAfterEditing != null)
            {
                parameterView.ScrollTo(_scrollBackToThisParameterAfterEditing, ScrollToPosition.MakeVisible, true);
            }

            ForceLayout();

            if (_isOffline)
            {
                Logger.Info("Parameter set is Offline");
            }
            else
            {
                try
                {
                    // The timer fires once on the UI thread (returning false stops it) and starts
                    // UpdateTask on a pool task; errors inside the loop are caught there, so this
                    // catch only covers starting the timer.
                    Device.StartTimer(TimeSpan.FromMilliseconds(1500), () =>
                    {
                        Task.Factory.StartNew(UpdateTask);
                        return false;
                    });
                }
                catch (Exception ex)
                {
                    Logger.Error(ex);
                }
            }
        }

        private async Task UpdateTask()
        {
            try
            {
                Logger.Info("Start updating parameter values");
                while (_continueCheckingBtComms && App.CommsConnection != null)
                {
                    Parameter.Parameter[] parametersToUpdate;
                    // Works on a snapshot so the item handlers can change the list while requests
                    // are built and sent.
                    lock (_updateList)
                    {
                        parametersToUpdate = new Parameter.Parameter[_updateList.Count];
                        _updateList.CopyTo(parametersToUpdate);
                    }

                    // Nothing is sent unless at least one row is visible. With no rows
                    // the loop only waits a second and checks again.
                    if (parametersToUpdate.Length > 0)
                    {
                        List<OptiBusMessage> updateMessages = new List<OptiBusMessage>();
                        foreach (Parameter.Parameter param in parametersToUpdate)
                        {
                            // Parameters with two or more sub-parameters get no request.
                            if (param.SubParametersCount < 2)
                            {
                                OptiBusMessage message;
                                if (param.IsBulkOnlyTransfer)
                                {
                                    // Eight parameters share one set: bulk index 19 gives set 2.
                                    // Each visible parameter of a set adds its own request for
                                    // that set.
                                    int setNumber = param.BulkTransferIndex / 8;
                                    if (_drive.DriveType == DriveTypeEnum.Edrive)
                                    {
                                        message = _builder.ParameterSetRead_E_drive(_drive.Address, setNumber);
                                    }
                                    else
                                    {
                                        message = _builder.ParameterSetRead_P_drive(_drive.Address, setNumber);
                                    }
                                }
                                else if (_drive.DriveType == DriveTypeEnum.Edrive && param.GroupNumber != 0)
                                {
                                    message = _builder.ReadParameterValue(_drive.Address, param.ParameterNumber, 0, 0);
                                }
                                else
                                {
                                    message = _builder.ReadParameterValue(_drive.Address, param.GroupNumber, param.ParameterNumber, 0);
                                }

                                updateMessages.Add(message);
                            }
                        }

                        // The flag may have been cleared while the requests were built; stop
                        // before sending.
                        if (!_continueCheckingBtComms)
                        {
                            //if false, lets break out because we are leaving this page and closing the connection.
                            break;
                        }

                        List<OptiBusMessage> readData = await App.CommsConnection.SendAndReceiveMessageList(updateMessages);
                        // An empty reply skips straight to the next round, without the 1 ms delay.
                        if (readData.Count <= 0)
                        {
                            continue;
                        }

                        foreach (OptiBusMessage message in readData)
                        {
                            if (message is OptiBus_Get_ParameterMessageReply normalReply)
                            {
                                int paramNum;
                                if (_drive.DriveType == DriveTypeEnum.Edrive && _drive.GroupParameters[_groupIndex].groupNumber != 0)
                                {
                                    paramNum = normalReply.Index1;
                                }
                                else
                                {
                                    paramNum = normalReply.Index2;
                                }

                                // Matches on parameter number alone, so only the first visible row
                                // with that number is updated.
                                Parameter.Parameter activeParam = Array.Find(parametersToUpdate, p => { return p.ParameterNumber == paramNum; });
                                if (activeParam != null)
                                {
                                    // A part of a composite writes the value into its composite
                                    // rather than into itself.
                                    if (activeParam.CompositeParam == null)
                                    {
                                        // Only read-only parameters take limits, boundary and
                                        // symbol from the reply; others only take the current
                                        // value.
                                        if (activeParam.IsReadOnly)
                                        {
                                            activeParam.SetInternalMin(0, normalReply.LowerLimit);
                                            activeParam.SetInternalMax(0, normalReply.UpperLimit);
                                            activeParam.SetInternalBoundary(0, normalReply.getBoundary);
                                            activeParam.SetInternalSymbol(0, normalReply.getDisplaySymbol);
                                        }

                                        activeParam.SetInternalCurrent(0, normalReply.ParameterValue);
                                    }
                                    else
                                    {
                                        activeParam.CompositeParam.SetInternalCurrent(0, normalReply.ParameterValue);
                                    }
                                }
                            }
                            else if (message is OptiBusParameterBulkReadMessageReply bulkReply)
                            {
                                // The reply covers bulk indexes from its set index times 8. Set 2
                                // gives 16 to 23, inclusive on both ends.
                                int minIndex = bulkReply.GetIndex() * 8;
                                int maxIndex = minIndex + 7;
                                // Every visible parameter in the set's range takes its value from
                                // this reply.
                                foreach (Parameter.Parameter gp in Array.FindAll(parametersToUpdate, p => { return p.BulkTransferIndex >= minIndex && !(p.BulkTransferIndex > maxIndex); }))
                                {
                                    // The slot within the set is the bulk index modulo 8: index 19
                                    // reads slot 3.
                                    int value = bulkReply.GetParameterValue(gp.BulkTransferIndex % 8);
                                    gp.SetInternalCurrent(0, value);
                                }
                            }
                        }
                    }
                    else
                    {
                        await Task.Delay(1000);
                    }

                    // Short yield between rounds.
                    await Task.Delay(1);
                }
            }
            catch (Exception ex)
            {
                // Any exception ends polling until the page appears again.
                Logger.Error(ex);
            }
        }

        private void App_OnConnectionToDriveLost(object sender, EventArgs e)
        {
            // Stops polling before the drive-lost handling runs on the UI thread.
            _continueCheckingBtComms = false;

            Device.BeginInvokeOnMainThread(async () => { await App.HandleDriveConnectionLost(this); });
        }

        private void App_ConnectionToStickLost(object sender, EventArgs e)
        {
            // Stops polling before the stick-lost handling runs on the UI thread.
            _continueCheckingBtComms = false;

            Device.BeginInvokeOnMainThread(async () => { await App.HandleConnectionLost(this); });
        }

        private void ParameterView_ItemDisappearing(object sender, ItemVisibilityEventArgs e)
        {
            lock (_updateList)
            {
                _updateList.Remove((Parameter.Parameter) e.Item);
            }
        }

        private void ParameterView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            lock (_updateList)
            {
                _updateList.Add((Parameter.Parameter) e.Item);
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Ends the loop, then removes every handler OnAppearing added, so the visible list
            // stops changing while the page is away.
            _continueCheckingBtComms = false;

            App.OnConnectionToStickLost -= App_ConnectionToStickLost;
            App.OnConnectionToDriveLost -= App_OnConnectionToDriveLost;
            driveHeaderControl.DeinitialiseActionListeners();
            parameterView.ItemAppearing -= ParameterView_ItemAppearing;
            parameterView.ItemDisappearing -= ParameterView_ItemDisappearing;
        }

        /// <summary>
        /// Blocks a second selection while the editor is being pushed.
        /// </summary>
        private bool _lockInputs = false;

        private async void OnItemSelect(object sender, SelectedItemChangedEventArgs e)
        {
            if (_lockInputs) return;

            _lockInputs = true;

            try
            {
                // Remembers the row for scrolling back and stops polling before the editor opens;
                // a null selection does nothing.
                if ((_scrollBackToThisParameterAfterEditing = e.SelectedItem as Parameter.Parameter) != null)
                {
                    Logger.Info("Open parameter editor for " + _scrollBackToThisParameterAfterEditing.DisplayValue_ParameterNumber);
                    _continueCheckingBtComms = false;
                    await Navigation.PushAsync(new DriveEditParameters(_scrollBackToThisParameterAfterEditing, _drive, _isOffline));
                }
            }
            catch (Exception ex)
            {
                Logger.Error(ex);
                Crashes.TrackError(ex);
            }

            ((ListView) sender).SelectedItem = null;

            _lockInputs = false;
        }
    }
}
