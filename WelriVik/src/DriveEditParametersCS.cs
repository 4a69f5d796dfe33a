/*
 * Reads and writes one parameter of one drive over the OptiBus connection. UpdateParameter reads
 * the parameter. Offline, it only marks itself paused. A log parameter is read once as a batch of
 * sub-parameter reads and reported through OnLogParameterRead. Any other parameter is polled in a
 * loop until cancellation, with each reply raised through OnParameterRead. WriteParameterValue
 * sets the shared pauseUpdates flag so the loop idles, asks the user to confirm through page
 * alerts, turns the display string into a raw integer, writes it and reads it back. For address
 * parameters it also probes addresses with IsAddressAvailable and may move the drive's address.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using WelriVik.optibus;
using Xamarin.Forms;
using WelriVik.Globalisation;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

namespace WelriVik
{
    public class DriveEditParametersCS
    {
        private readonly OptiBusMessageBuilder _builder = new OptiBusMessageBuilder();
        private readonly DriveDetails _drive;
        public readonly Parameter CurrentParameter;
        private readonly bool _isOffline;
        private readonly Parameter_Helper _paramHelper = new Parameter_Helper();
        /// <summary>
        /// Page used only to show the locked and warning alerts during a write.
        /// </summary>
        private Page currentPage;
        /// <summary>
        /// Shared with the polling loop. WriteParameterValue sets it to true and nothing in this
        /// class sets it back, so the caller must clear it for polling to resume.
        /// </summary>
        public bool pauseUpdates = default;

        public DriveEditParametersCS(DriveDetails drive, Parameter parameter, bool isOffLine, Page currentPage)
        {
            _drive = drive;
            CurrentParameter = parameter;
            _isOffline = isOffLine;
            this.currentPage = currentPage;
        }

        /// <summary>
        /// isAllReceived is true only when the reply count equals SubParametersCount, so a partial
        /// batch is still delivered but flagged.
        /// </summary>
        public delegate void LogParameterRead(List<OptiBusMessage> messageList, bool isAllReceived);
        public event LogParameterRead OnLogParameterRead;

        public delegate void ParameterRead(OptiBusMessage message);
        public event ParameterRead OnParameterRead;

        /// <summary>
        /// Mirrors what the polling loop is doing in its current round; it is also set to true when
        /// offline, where no polling happens at all.
        /// </summary>
        public bool IsPaused { get; private set; }

        /// <summary>
        /// Returns at once when offline, after one batch for a log parameter, and otherwise only
        /// when the token is cancelled.
        /// </summary>
        public async Task UpdateParameter(CancellationToken ct)
        {
            if (_isOffline)
            {
                IsPaused = true;
                return;
            }

            if (CurrentParameter.IsLogParameter)
            {
                var messageList = await App.CommsConnection.SendAndReceiveMessageList(GetMessagesToSend(), false, false, ct);
                // For example, with SubParametersCount 8 and 6 replies, the handler gets the 6
                // messages and false.
                OnLogParameterRead?.Invoke(messageList, CurrentParameter.SubParametersCount == messageList.Count);
                return;
            }

            // The flag is checked at the top of each round, so a read that has already been sent
            // still completes after pauseUpdates is set.
            while (!ct.IsCancellationRequested)
            {
                if (!pauseUpdates)
                {
                    IsPaused = false;
                    // For a non-log parameter, GetMessagesToSend builds exactly one message, so
                    // First always gets that single read.
                    var message = await App.CommsConnection.SendAndReceiveMessage(GetMessagesToSend().First(), 1000);
                    OnParameterRead?.Invoke(message);
                }
                else
                {
                    IsPaused = true;
                    // Task.Delay with the token ends as cancelled if the token fires during the
                    // wait, so cancelling while paused ends the method with a cancellation
                    // exception instead of a normal return.
                    await Task.Delay(120, ct);
                }
            }
        }

        /// <summary>
        /// Builds the read requests with the Edrive rule. When an Edrive parameter is outside group
        /// 0, its number goes in the group slot and 0 goes in the parameter slot. For example,
        /// group 3, parameter 12 is read as (address, 12, 0, i), while group 0, parameter 12 is
        /// read as (address, 0, 12, i).
        /// </summary>
        private List<OptiBusMessage> GetMessagesToSend()
        {
            var toSend = new List<OptiBusMessage>();

            // Builds one read per sub-index from 0 to SubParametersCount - 1. A count of 0 gives
            // an empty list.
            if (CurrentParameter.IsLogParameter)
                for (var i = 0; i < CurrentParameter.SubParametersCount; i++)
                {
                    OptiBusMessage message;
                    if (_drive.DriveType == DriveTypeEnum.Edrive && CurrentParameter.GroupNumber != 0)
                        message = _builder.ReadParameterValue(_drive.Address, CurrentParameter.ParameterNumber, 0, i);
                    else
                        message = _builder.ReadParameterValue(_drive.Address, CurrentParameter.GroupNumber, CurrentParameter.ParameterNumber, i);
                    toSend.Add(message);
                }
            else
            {
                // A plain parameter is read once, at sub-index 0.
                if (_drive.DriveType == DriveTypeEnum.Edrive && CurrentParameter.GroupNumber != 0)
                    toSend.Add(_builder.ReadParameterValue(_drive.Address, CurrentParameter.ParameterNumber, 0, 0));
                else
                    toSend.Add(_builder.ReadParameterValue(_drive.Address, CurrentParameter.GroupNumber, CurrentParameter.ParameterNumber, 0));
            }

            return toSend;
        }

        /// <summary>
        /// Works through its checks in order: empty input, pause, lock check, user confirmation,
        /// then the type-specific write and read-back. It reports the outcome in the StatusEnum of
        /// the returned WriteResult rather than by throwing.
        /// </summary>
        public async Task<WriteResult> WriteParameterValue(string value)
        {

            WriteResult Result = new WriteResult();

            // A null or empty value returns before pauseUpdates is touched, so polling continues.
            if (String.IsNullOrEmpty(value))
            {
                Result.StatusEnum = WriteStatusEnum.EmptyString;
                return Result;
            }

            // Every later path, including the cancel and error returns, leaves polling paused.
            pauseUpdates = true;

            if (!_isOffline)
            {
                await Task.Delay(500);
            }

            // A locked parameter that cannot be edited in connect mode shows its LockedMessage and
            // reports UserCancelled, even though the user made no choice.
            if (!CurrentParameter.IsEditableInConnectMode && CurrentParameter.IsLocked)
            {
                await currentPage.DisplayAlert(Resource.Generic_ErrorString, CurrentParameter.LockedMessage, Resource.Generic_OkString);

                Result.StatusEnum = WriteStatusEnum.UserCancelled;
                return Result;
            }

            // Only online writes of connect-mode parameters ask for confirmation; answering No
            // returns UserCancelled with nothing sent.
            if (CurrentParameter.IsEditableInConnectMode && !_isOffline)
            {
                var choice = await currentPage.DisplayAlert(Resource.Generic_Warning, Resource.autotuneParameterWarningText, Resource.Generic_Yes_string, Resource.Generic_No_string);
                if (!choice)
                {
                    Result.StatusEnum = WriteStatusEnum.UserCancelled;
                    return Result;
                }
            }

            // A parameter that is neither a list nor a range parameter matches no case, and the
            // result keeps the enum's default status.
            switch (CurrentParameter)
            {
                case ListParameter lp:
                    // The display text is mapped to the list entry first. When a composite
                    // parameter exists, it is recalculated and its combined raw value is the one
                    // written.
                    lp.SetDisplayCurrent(value);
                    int val;
                    if (lp.CompositeParam != null)
                    {
                        lp.CompositeParam.recalc_CompositeParam();
                        val = lp.CompositeParam.GetInternalCurrent(0);
                    }
                    else
                    {
                        val = lp.GetInternalCurrent(0);
                    }
                    // The raw value is compared only against RawMinValue. A value below it gives
                    // OutOfRange, and offline gives Offline. In both cases nothing is sent.
                    if (val < CurrentParameter.RawMinValue)
                    {
                        Result.StatusEnum = WriteStatusEnum.OutOfRange;
                    }
                    else if (_isOffline)
                    {
                        Result.StatusEnum = WriteStatusEnum.Offline;
                    }
                    else
                    {

                        var dataarray = _paramHelper.IntToDataArray(val);

                        // On an Edrive a parameter outside group 0 is addressed by its number alone.
                        var writeMessage = _drive.DriveType == DriveTypeEnum.Edrive && CurrentParameter.GroupNumber != 0 ?
                            _builder.WriteSingleParameterValue(_drive.Address, CurrentParameter.ParameterNumber, 0, 0, dataarray) :
                            _builder.WriteSingleParameterValue(_drive.Address, CurrentParameter.GroupNumber, CurrentParameter.ParameterNumber, 0, dataarray);
                        // The reply type decides the outcome. A set reply leads to a read-back, an
                        // error reply gives OtherError with the reply attached, and any other
                        // reply gives OtherError alone.
                        var message = await App.CommsConnection.SendAndReceiveMessage(writeMessage, 1000);

                        if (message is OptiBus_Set_ParameterMessageReply)
                        {
                            // The read-back uses the same Edrive addressing rule. Success needs
                            // only a get reply to arrive; the value read is not compared with the
                            // value written.
                            var readMessage = _builder.ReadParameterValue(_drive.Address,
                            _drive.DriveType == DriveTypeEnum.Edrive && lp.GroupNumber != 0 ? lp.ParameterNumber : lp.GroupNumber,
                            _drive.DriveType == DriveTypeEnum.Edrive && lp.GroupNumber != 0 ? 0 : lp.ParameterNumber, 0);
                            message = await App.CommsConnection.SendAndReceiveMessage(readMessage, 1000);
                            if (message is OptiBus_Get_ParameterMessageReply)
                            {
                                Result.StatusEnum = WriteStatusEnum.NoError;
                            }
                            else
                            {
                                Result.StatusEnum = WriteStatusEnum.OtherError;
                            }
                        }
                        else if (message is OptiBusErrorMessageReply errorMessage)
                        {
                            Result.StatusEnum = WriteStatusEnum.OtherError;
                            Result.ErrorMessage = errorMessage;
                        }
                        else
                        {
                            Result.StatusEnum = WriteStatusEnum.OtherError;
                        }

                    }
                    break;
                case RangeParameter rp:
                    // SetDisplayCurrent returns false when the text is rejected. The composite is
                    // recalculated whether or not the text was accepted.
                    var success = rp.SetDisplayCurrent(0, value);
                    rp.CompositeParam?.recalc_CompositeParam();
                    if (!success)
                    {
                        Result.StatusEnum = WriteStatusEnum.OutOfRange;
                    }
                    else
                    {
                        // Keeps 1 unless the address branch parses a new value, and it is read
                        // later only for address parameters.
                        int newAddress = 1;

                        // The composite's raw value takes priority over the parameter's own raw
                        // value.
                        var val2 = rp.CompositeParam?.GetInternalCurrent(0) ?? rp.GetInternalCurrent(0);

                        if (rp.IsAddressParameter)
                        {
                            // The address is parsed with the invariant culture, so "12" gives 12.
                            // Text that fails to parse returns InvalidAddress, because break
                            // leaves the switch and goes straight to the return.
                            if (!Int32.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out newAddress))
                            {
                                Result.StatusEnum = WriteStatusEnum.InvalidAddress;
                                break;
                            }

                            // Offline, the drive's address changes at once, without probing.
                            if (_isOffline)
                            {
                                _drive.Address = newAddress;
                            }
                            else
                            {
                                // Online, the new address is probed before writing. If a device
                                // already answers there, the result is AddressAlreadyInUse and
                                // nothing is written.
                                var available = await IsAddressAvailable(newAddress);

                                if (!available)
                                {
                                    Result.StatusEnum = WriteStatusEnum.AddressAlreadyInUse;
                                    break;
                                }
                            }
                        }

                        // Every offline range write stops here with status Offline, after the
                        // display value is applied again; nothing is sent.
                        if (_isOffline)
                        {
                            rp.SetDisplayCurrent(0, value);
                            Result.StatusEnum = WriteStatusEnum.Offline;
                            break;
                        }

                        var dataArray = _paramHelper.IntToDataArray(val2);
                        var writeMessage = _drive.DriveType == DriveTypeEnum.Edrive && rp.GroupNumber != 0 ?
                            _builder.WriteSingleParameterValue(_drive.Address, rp.ParameterNumber, 0, 0, dataArray) :
                            _builder.WriteSingleParameterValue(_drive.Address, rp.GroupNumber, rp.ParameterNumber, 0, dataArray);

                        // The write still goes to the current _drive.Address, which for an address
                        // parameter is the old address.
                        var message = await App.CommsConnection.SendAndReceiveMessage(writeMessage, 1000);


                        if (message is OptiBus_Set_ParameterMessageReply)
                        {
                            // After the drive accepts a new address, the code waits 150 and probes
                            // the value just written. If something answers, _drive.Address moves
                            // there so the read-back reaches the drive. If nothing answers, the
                            // result is OtherError with no read-back.
                            if (rp.IsAddressParameter)
                            {
                                await Task.Delay(150);
                                var available = await IsAddressAvailable(rp.GetInternalCurrent(0));

                                if (!available)
                                {
                                    _drive.Address = newAddress;

                                    if (_drive.DriveType == DriveTypeEnum.Edrive && rp.GroupNumber != 0)
                                        _builder.ReadParameterValue(_drive.Address, rp.ParameterNumber, 0, 0);
                                    else
                                        _builder.ReadParameterValue(_drive.Address, rp.GroupNumber, rp.ParameterNumber, 0);
                                }
                                else
                                {
                                    Result.StatusEnum = WriteStatusEnum.OtherError;
                                    break;
                                }
                            }

                            // Reads back at _drive.Address, which the address branch above may
                            // have just changed.
                            var readMessage = _builder.ReadParameterValue(_drive.Address,
                                _drive.DriveType == DriveTypeEnum.Edrive && rp.GroupNumber != 0 ? rp.ParameterNumber : rp.GroupNumber,
                                _drive.DriveType == DriveTypeEnum.Edrive && rp.GroupNumber != 0 ? 0 : rp.ParameterNumber, 0);
                            message = await App.CommsConnection.SendAndReceiveMessage(readMessage, 1000);

                            if (message is OptiBus_Get_ParameterMessageReply)
                            {
                                Result.StatusEnum = WriteStatusEnum.NoError;
                            }
                            else
                            {
                                Result.StatusEnum = WriteStatusEnum.OtherError;
                            }

                        }
                        else if (message is OptiBusErrorMessageReply errorMessage)
                        {
                            if (!rp.IsAddressParameter)
                            {
                                //For non address parameters, basically we should only expect an error when we
                                //are in a composite parameter where the val is out of range.
                                //For address parameters, it is likely the error is because we changed the address too quickly
                                //and the drive is still using the original address, so we should get the parameter from the
                                //new address, in case the new address was applied.
                                Result.StatusEnum = WriteStatusEnum.OtherError;
                                Result.ErrorMessage = errorMessage;
                            }
                            else
                            {
                                // For an address parameter, waits 500 and probes the requested
                                // address. If a device answers there, the drive's address moves
                                // and the value is read back. If the read-back fails, the original
                                // error reply is still attached to the result.
                                await Task.Delay(500);
                                var available = await IsAddressAvailable(newAddress);

                                if (!available)
                                {
                                    _drive.Address = newAddress;

                                    if (_drive.DriveType == DriveTypeEnum.Edrive && rp.GroupNumber != 0)
                                        _builder.ReadParameterValue(_drive.Address, rp.ParameterNumber, 0, 0);
                                    else
                                        _builder.ReadParameterValue(_drive.Address, rp.GroupNumber, rp.ParameterNumber, 0);

                                    var readMessage = _builder.ReadParameterValue(_drive.Address,
                                        _drive.DriveType == DriveTypeEnum.Edrive && rp.GroupNumber != 0 ? rp.ParameterNumber : rp.GroupNumber,
                                        _drive.DriveType == DriveTypeEnum.Edrive && rp.GroupNumber != 0 ? 0 : rp.ParameterNumber, 0);
                                    message = await App.CommsConnection.SendAndReceiveMessage(readMessage, 1000);

                                    if (message is OptiBus_Get_ParameterMessageReply)
                                    {
                                        Result.StatusEnum = WriteStatusEnum.NoError;
                                    }
                                    else
                                    {
                                        Result.StatusEnum = WriteStatusEnum.OtherError;
                                        Result.ErrorMessage = errorMessage;

                                    }

                                }
                                else
                                {
                                    // No device answers at the new address either, so the error
                                    // from the write is reported as it is.
                                    Result.StatusEnum = WriteStatusEnum.OtherError;
                                    Result.ErrorMessage = errorMessage;
                                }
                            }
                        }
                        else
                        {
                            Result.StatusEnum = WriteStatusEnum.OtherError;
                        }
                    }
                    break;

            }

            return Result;
        }

        /// <summary>
        /// Sends an ID handshake to the given address and returns true only when the reply is an
        /// OptiBusErrorMessageReply. Any other reply, including a normal handshake reply, counts as
        /// the address being in use.
        /// </summary>
        private async Task<bool> IsAddressAvailable(int newAddress)
        {
            var testMessage = _builder.IdHandshakeMessage(newAddress, 14, 14, 14);
            var result = await App.CommsConnection.SendAndReceiveMessage(testMessage, 1000);
            // A null reply also fails the pattern test, so it returns false and counts as in use.
            if (result is OptiBusErrorMessageReply) return true;
            return false;
        }
    }
}
