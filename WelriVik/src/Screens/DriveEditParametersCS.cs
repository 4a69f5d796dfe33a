/*
 * Reads one drive parameter over the shared comms connection and writes new values to it, for an
 * edit screen that listens to the read events. UpdateParameter either fetches a log parameter's
 * sub-values in one batch or polls a single value until cancelled, using request messages built by
 * GetMessagesToSend. WriteParameterValue sets pauseUpdates so the polling loop stops sending, then
 * checks lock and confirmation rules, writes, and reads the value back. Address writes also change
 * _drive.Address, so every later request goes to the new address. Each write reports its outcome
 * through a WriteResult.
 */
using System;
using System.Collections.Generic;
using WelriVik.optibus;
using WelriVik.Parameter;
using WelriVik.OptibusMessageHelpers;
using WelriVik.Globalisation;
using WelriVik.Helpers;

using System.Threading.Tasks;

using System.Threading;
using Xamarin.Forms;
using System.Globalization;
using System.Linq;

namespace WelriVik.Screens
{
    /// <summary>
    /// Ties one drive and one parameter to a page; a new instance is needed for a different
    /// parameter.
    /// </summary>
    public class DriveEditParametersCS
    {
        /// <summary>
        /// Address is read every time a message is built, so changing it here redirects all later
        /// polls, writes and read-backs.
        /// </summary>
        DriveDetails _drive;
        public readonly Parameter.Parameter CurrentParameter;
        /// <summary>
        /// Fixed at construction; when true no message is sent, and writes only record the value
        /// locally.
        /// </summary>
        bool _isOffline;
        /// <summary>
        /// Used only to show the lock and confirmation alerts during a write.
        /// </summary>
        Page currentPage;
        OptiBusMessageBuilder _builder = new OptiBusMessageBuilder();
        Parameter_Helper _paramHelper = new Parameter_Helper();
      
        /// <summary>
        /// Checked at the top of each polling cycle; WriteParameterValue sets it true and nothing
        /// here sets it back, so polling stays paused until a caller clears it.
        /// </summary>
        public bool pauseUpdates;

        public DriveEditParametersCS(DriveDetails drive, Parameter.Parameter parameter, bool isOffLine, Page currentPage)
        {
            _drive = drive;
            CurrentParameter = parameter;
            _isOffline = isOffLine;
            this.currentPage = currentPage;
        }

        /// <summary>
        /// Raised once per log read with every reply and whether the reply count matched the number
        /// of sub-parameters.
        /// </summary>
        public delegate void LogParameterRead(List<OptiBusMessage> messageList, bool isAllReceived);
        public event LogParameterRead OnLogParameterRead;

        /// <summary>
        /// Raised once per polling cycle with the single reply to that cycle's request.
        /// </summary>
        public delegate void ParameterRead(OptiBusMessage message);
        public event ParameterRead OnParameterRead;

        /// <summary>
        /// Set true when offline or while paused, and false just before each polling send, so
        /// callers can tell when the loop has actually stopped sending.
        /// </summary>
        public bool IsPaused { get; private set; }

        /// <summary>
        /// Either returns after one batch (offline or log parameter) or keeps polling until ct is
        /// cancelled.
        /// </summary>
        public async Task UpdateParameter(CancellationToken ct)
        {
            // Offline there is no drive to poll, so the loop is never entered.
            if (_isOffline)
            {
                IsPaused = true;
                return;
            }

            // A log parameter is read once as a batch, not polled.
            if (CurrentParameter.IsLogParameter)
            {
                List<OptiBusMessage> replyMessagesList = await App.CommsConnection.SendAndReceiveMessageList(GetMessagesToSend(), false, false, ct, -1, -1);
                // With 5 sub-parameters and 4 replies, isAllReceived is false.
                OnLogParameterRead?.Invoke(replyMessagesList, CurrentParameter.SubParametersCount == replyMessagesList.Count);
                return;
            }

            // Each cycle either sends one read and raises OnParameterRead, or sleeps while a write
            // holds the pause flag.
            while (!ct.IsCancellationRequested)
            {
                if (!pauseUpdates)
                {
                    IsPaused = false;
                    // A parameter that is not a log parameter always yields exactly one request,
                    // so index 0 is the only message.
                    var message = await App.CommsConnection.SendAndReceiveMessage(GetMessagesToSend()[0], 1000);
                    OnParameterRead?.Invoke(message);
                }
                else
                {
                    IsPaused = true;
                    // Cancelling ct during this delay throws TaskCanceledException out of the
                    // method instead of ending the loop normally.
                    await Task.Delay(120, ct);
                }
            }
        }

        /// <summary>
        /// Builds one read request for each sub-parameter of a log parameter, and exactly one
        /// request in every other case.
        /// </summary>
        List<OptiBusMessage> GetMessagesToSend()
        {
            List<OptiBusMessage> messagesToSend = new List<OptiBusMessage>();

            if (CurrentParameter.IsLogParameter)
            {
                for (int i = 0; i < CurrentParameter.SubParametersCount; i++)
                {
                    OptiBusMessage message;
                    // For an E-drive parameter with a non-zero group, the parameter number goes in
                    // the group slot and 0 in the parameter slot; otherwise group and parameter
                    // are sent as stored, and i selects the sub-parameter.
                    if (_drive.DriveType == DriveTypeEnum.Edrive && CurrentParameter.GroupNumber != 0) //don't request extra messages for simple parameters
                        message = _builder.ReadParameterValue(_drive.Address, CurrentParameter.ParameterNumber, 0, i);
                    else
                        message = _builder.ReadParameterValue(_drive.Address, CurrentParameter.GroupNumber, CurrentParameter.ParameterNumber, i);

                    messagesToSend.Add(message);
                }
            }
            else if (CurrentParameter.IsBulkOnlyTransfer)
            {
                //request only the object/parameter/bulk-group if it is bulk-only transfer, e.g. time
                int bulkTransferIndex = CurrentParameter.BulkTransferIndex / 8;

                OptiBusMessage message;
                // The same E-drive rule only selects which set-read builder is used; the parameter
                // number itself is not sent.
                if (_drive.DriveType == DriveTypeEnum.Edrive && CurrentParameter.GroupNumber != 0) //don't do extra messages for simple parameters
                    message = _builder.ParameterSetRead_E_drive(_drive.Address, bulkTransferIndex);
                else
                    message = _builder.ParameterSetRead_P_drive(_drive.Address, bulkTransferIndex);

                messagesToSend.Add(message);
            }
            else if (_drive.DriveType == DriveTypeEnum.Edrive && CurrentParameter.GroupNumber != 0)
            {
                // Same E-drive slot swap as above, with sub-index 0 for a single value.
                messagesToSend.Add(_builder.ReadParameterValue(_drive.Address, CurrentParameter.ParameterNumber, 0, 0));
            }
            else
            {
                //normal request for both
                messagesToSend.Add(_builder.ReadParameterValue(_drive.Address, CurrentParameter.GroupNumber, CurrentParameter.ParameterNumber, 0));
            }

            // Never empty, which UpdateParameter relies on when it takes element 0.
            return messagesToSend;
        }

        /// <summary>
        /// Write a parameter the value requested
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public async Task<WriteResult> WriteParameterValue(string value)
        {
            // Stays unchanged when the parameter is neither a ListParameter nor a RangeParameter,
            // because the switch below has no other case.
            WriteResult Result = new WriteResult();

            // Returns before the pause flag is set, so polling carries on.
            if (string.IsNullOrEmpty(value))
            {
                Result.StatusEnum = WriteStatusEnum.EmptyString;
                return Result;
            }

            // stop updates whilst writing
            pauseUpdates = true;

            //extra check for connect mode editable, we give them a few ms to settle before writing away
            if (!_isOffline)
            {
                // The loop only reads the flag at the top of a cycle, so this wait gives a poll
                // that is already sending time to finish before the write starts.
                await Task.Delay(500);
            }

            // A locked parameter that is not editable in connect mode shows its LockedMessage and
            // reports UserCancelled.
            if (!CurrentParameter.IsEditableInConnectMode && CurrentParameter.IsLocked)
            {
                await currentPage.DisplayAlert(Resource.Generic_ErrorString, CurrentParameter.LockedMessage, Resource.Generic_OkString);
                Result.StatusEnum = WriteStatusEnum.UserCancelled;
                return Result;
            }

            // Only online connect-mode edits ask for confirmation; answering No reports
            // UserCancelled, and offline edits skip the prompt.
            if (CurrentParameter.IsEditableInConnectMode && !_isOffline)
            {
                bool confirm = await currentPage.DisplayAlert(Resource.Generic_Warning, Resource.autotuneParameterWarningText, Resource.Generic_Yes_string, Resource.Generic_No_string);
                if (!confirm)
                {
                    Result.StatusEnum = WriteStatusEnum.UserCancelled;
                    return Result;
                }
            }

            // Each case sets the display value on the parameter object first, then either stops
            // locally or sends the internal value.
            switch (CurrentParameter)
            {
                case ListParameter lp:
                    // The composite is recalculated before it is read, so its internal value
                    // reflects the value just set.
                    lp.SetDisplayCurrent(value);
                    int internalCurrent;

                    if (lp.CompositeParam != null)
                    {
                        lp.CompositeParam.recalc_CompositeParam();
                        internalCurrent = lp.CompositeParam.GetInternalCurrent(0);
                    }
                    else
                    {
                        internalCurrent = lp.GetInternalCurrent(0);
                    }

                    // Only the lower raw bound is checked in this branch.
                    if (internalCurrent < CurrentParameter.RawMinValue)
                    {
                        Result.StatusEnum = WriteStatusEnum.OutOfRange;
                        break;
                    }

                    // Offline, the new display value stays on the parameter object and no message
                    // is sent.
                    if (_isOffline)
                    {
                        Result.StatusEnum = WriteStatusEnum.Offline;
                        break;
                    }

                    // The internal integer, not the display string, becomes the write payload.
                    byte[] dataBytes = _paramHelper.IntToDataArray(internalCurrent);

                    // Same E-drive slot swap as the read requests.
                    OptiBusMessage wrmsg = _drive.DriveType == DriveTypeEnum.Edrive && CurrentParameter.GroupNumber != 0
                        ? _builder.WriteSingleParameterValue(_drive.Address, CurrentParameter.ParameterNumber, 0, 0, dataBytes)
                        : _builder.WriteSingleParameterValue(_drive.Address, CurrentParameter.GroupNumber, CurrentParameter.ParameterNumber, 0, dataBytes);

                    OptiBusMessage wrmsg_reply = await App.CommsConnection.SendAndReceiveMessage(wrmsg, 1000);

                    // Success needs both a set reply and a read-back that returns a get reply;
                    // only the reply type is checked here.
                    if (wrmsg_reply is OptiBus_Set_ParameterMessageReply)
                    {
                        //Get the value to update the UI/internals
                        OptiBusMessage getMsg = _builder.ReadParameterValue(_drive.Address, _drive.DriveType == DriveTypeEnum.Edrive && lp.GroupNumber != 0 ? lp.ParameterNumber : lp.GroupNumber,
                        _drive.DriveType == DriveTypeEnum.Edrive && lp.GroupNumber != 0 ? 0 : lp.ParameterNumber,0);
                        getMsg = await App.CommsConnection.SendAndReceiveMessage(getMsg, 1000);

                        if (getMsg is OptiBus_Get_ParameterMessageReply)
                        {
                            Result.StatusEnum = WriteStatusEnum.NoError;
                        }
                        else
                        {
                            Result.StatusEnum = WriteStatusEnum.OtherError;
                        }
                    }
                    else if (wrmsg_reply is OptiBusErrorMessageReply errorMssg)
                    {
                        // The error reply is attached so the caller can show the drive's error.
                        Result.StatusEnum = WriteStatusEnum.OtherError;
                        Result.ErrorMessage = errorMssg;
                    }
                    else
                    {
                        // Any other reply type, for example an unexpected message kind, is
                        // reported as a general error.
                        Result.StatusEnum = WriteStatusEnum.OtherError;
                    }

                    break;
                case RangeParameter rp:
                    // SetDisplayCurrent returns false when the value is rejected; the composite is
                    // recalculated before that result is checked.
                    bool result = rp.SetDisplayCurrent(0, value);
                    rp.CompositeParam?.recalc_CompositeParam();

                    if (!result)
                    {
                        Result.StatusEnum = WriteStatusEnum.OutOfRange;
                        break;
                    }

                    
                    // Keeps 1 unless the value parses as an address, and it is only read on
                    // address-parameter paths.
                    int newAddress = 1;
                    //check for it being an address, and validate the new address
                    if (rp.IsAddressParameter)
                    {
                        // Parsed with the invariant culture: "12" gives 12, while "abc" fails and
                        // reports InvalidAddress.
                        if (!int.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out newAddress))
                        {
                            //invalid number
                            Result.StatusEnum = WriteStatusEnum.InvalidAddress;
                            break;
                        }

                        if (_isOffline)
                        {
                            // Offline, the session address changes right away with no check on the
                            // bus.
                            _drive.Address = newAddress;
                        }
                        else
                        {
                            //check if the address is already in use, don't allow a duplicate!
                            if (await IsAddressAvailable(newAddress) == false)
                            {
                                // A drive answered the handshake at that address, so the write is
                                // refused.
                                Result.StatusEnum = WriteStatusEnum.AddressAlreadyInUse;
                                break;
                            }
                        }
                    }

                    // All offline range writes end here, whether or not the parameter is an
                    // address parameter.
                    if (_isOffline)
                    {
                        //here we can just record the parameter value for saving offline
                        rp.SetDisplayCurrent(0, value);
                        Result.StatusEnum = WriteStatusEnum.Offline;
                        break;
                    }

                    if (_isOffline == false)
                    {
                        // Uses the composite's internal value when a composite exists, otherwise
                        // the parameter's own value.
                        byte[] fdataBytes = _paramHelper.IntToDataArray(rp.CompositeParam?.GetInternalCurrent(0) ?? rp.GetInternalCurrent(0));

                        OptiBusMessage fwrmsg = _drive.DriveType == DriveTypeEnum.Edrive && rp.GroupNumber != 0
                            ? _builder.WriteSingleParameterValue(_drive.Address, rp.ParameterNumber, 0, 0, fdataBytes)
                            : _builder.WriteSingleParameterValue(_drive.Address, rp.GroupNumber, rp.ParameterNumber, 0, fdataBytes);

                        // Sent to the old address; for an address parameter the drive moves to the
                        // new one only after this write.
                        OptiBusMessage fwrmsg_reply = await App.CommsConnection.SendAndReceiveMessage(fwrmsg, 1000);

                        // For an address parameter, a set reply is only counted as success once
                        // the drive answers at the new address.
                        if (fwrmsg_reply is OptiBus_Set_ParameterMessageReply)
                        {
                            //don't leave so soon
                            if (rp.IsAddressParameter)
                            {
                                //v1.0.2. stop time until the address has been set on the drive
                                await Task.Delay(150);
                                //test the drive now answers on the new address
                                if (await IsAddressAvailable(rp.GetInternalCurrent(0)) == false)
                                {
                                    //success...change the address in the session
                                    _drive.Address = newAddress;
                                }
                                else
                                {
                                    // No drive answered at the written address after the 150 wait,
                                    // so the session keeps the old address.
                                    Result.StatusEnum = WriteStatusEnum.OtherError;
                                    break;
                                }
                            }


                            // Built after any address update, so the read-back goes to the drive's
                            // new address.
                            OptiBusMessage getMsg2 = _drive.DriveType == DriveTypeEnum.Edrive && rp.GroupNumber != 0 ? _builder.ReadParameterValue(_drive.Address, rp.ParameterNumber, 0, 0) :
                               _builder.ReadParameterValue(_drive.Address, rp.GroupNumber, rp.ParameterNumber, 0);

                            getMsg2 = await App.CommsConnection.SendAndReceiveMessage(getMsg2, 1000);
                            // Only the reply type decides the status; the read value is not
                            // applied here.
                            if (getMsg2 is OptiBus_Get_ParameterMessageReply)
                            {
                                Result.StatusEnum = WriteStatusEnum.NoError;
                            }
                            else
                            {
                                Result.StatusEnum = WriteStatusEnum.OtherError;
                            }
                        }
                        else if (fwrmsg_reply is OptiBusErrorMessageReply errorReply3 && !rp.IsAddressParameter)
                        {
                            //v1.0.2 a normal param write error
                            Result.StatusEnum = WriteStatusEnum.OtherError;
                            // A write error on an ordinary parameter is passed back as it came.
                            Result.ErrorMessage = errorReply3;
                        }
                        else if (fwrmsg_reply is OptiBusErrorMessageReply errorReply2 && rp.IsAddressParameter)
                        {
                            //v1.0.2 changed...we get a timeout for an address change...no reply
                            await Task.Delay(500);

                            // For an address write an error reply is expected, because the drive
                            // has moved; after 500 the handshake shows whether it now answers at
                            // the new address.
                            if (await IsAddressAvailable(newAddress) == false)
                            {
                                //success...change the address in the session
                                _drive.Address = newAddress;

                                //do a read param message so we get the new address in the drive object
                                //Update the drive object with the new values

                                OptiBusMessage getMsg = _drive.DriveType == DriveTypeEnum.Edrive && rp.GroupNumber != 0
                                ? _builder.ReadParameterValue(_drive.Address, rp.ParameterNumber, 0, 0)
                                : _builder.ReadParameterValue(_drive.Address, rp.GroupNumber, rp.ParameterNumber, 0);


                                // Read-back at the new address confirms the move.
                                getMsg = await App.CommsConnection.SendAndReceiveMessage(getMsg, 1000);
                                if (getMsg is OptiBus_Get_ParameterMessageReply)
                                {
                                    Result.StatusEnum = WriteStatusEnum.NoError;
                                }
                                else
                                {
                                    // The drive answered the handshake but not the read, so the
                                    // original write error is attached.
                                    Result.StatusEnum = WriteStatusEnum.OtherError;
                                    Result.ErrorMessage = errorReply2;
                                }
                            }
                            else
                            {
                                // No drive answered at the new address, so the address change is
                                // treated as failed.
                                Result.StatusEnum = WriteStatusEnum.OtherError;
                                Result.ErrorMessage = errorReply2;
                            }
                        }
                        else
                        {
                            // Any other reply type is reported as a general error.
                            Result.StatusEnum = WriteStatusEnum.OtherError;
                        }
                    }
                    break;
            }

            // On every path past the empty-value check, pauseUpdates is still true here.
            return Result;
        }

        /// <summary>
        /// Sends an ID handshake to the given address and returns true only when the reply is an
        /// error reply; any other reply means a drive answered and returns false. Callers read
        /// false as "a drive is at this address".
        /// </summary>
        async Task<bool> IsAddressAvailable(int newAddress)
        {
            OptiBusMessage msg = _builder.IdHandshakeMessage(newAddress, 14, 14, 14);
            var reply = await App.CommsConnection.SendAndReceiveMessage(msg, 1000);
            return reply is OptiBusErrorMessageReply;
        }
    }

    /// <summary>
    /// Outcome of one write; ErrorMessage is filled only on paths that received an error reply from
    /// the drive.
    /// </summary>
    public class WriteResult
    {
        public WriteStatusEnum StatusEnum;
        public OptiBusErrorMessageReply ErrorMessage;
    }
}
