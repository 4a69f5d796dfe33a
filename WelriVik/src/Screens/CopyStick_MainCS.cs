/*
 * Reads and writes a connected copy stick's parameter sets, PLC program, name and erase state
 * through the app's shared connection, and splits that connection's single progress stream into
 * one event per data kind. Each read or write first sets _fileType, so the shared progress handler
 * knows which event to raise while that transfer is awaited. Transfers run one after another in
 * the fixed order E, P, V, PLC. OptistickFileBytes carries read results out and data to write back
 * in, and a null entry means that set is skipped. The MAC, serial number and erase calls give
 * null, 0 or false unless the connection is an OptistickSmart.
 */
using System;
using System.IO.Compression;
using System.Threading.Tasks;
using WelriVik.Communications;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace WelriVik.Screens
{
    internal class CopyStick_MainCS
    {
        /// <summary>
        /// Same object as App.CommsConnection, held through the storage interface and set once in
        /// the constructor to one of the two supported stick kinds.
        /// </summary>
        private readonly IConnectionStorage _genericOptistick;

        /// <summary>
        /// Each progress event is raised with the current count and total, and only while _fileType
        /// names its data kind.
        /// </summary>
        public event OptibusMessageProgressEvents EDriveProgress;
        public event OptibusMessageProgressEvents PDriveProgress;
        public event OptibusMessageProgressEvents VDriveProgress;
        public event OptibusMessageProgressEvents PLCProgress;
        /// <summary>
        /// Selects which progress event the shared handler raises. It starts as Other, so progress
        /// that arrives before any transfer is dropped.
        /// </summary>
        private Optitools_fileType _fileType = Optitools_fileType.Other;

        public CopyStick_MainCS()
        {
            // Any other connection kind throws, so a constructed instance always holds one of the
            // two stick kinds.
            switch (App.CommsConnection)
            {
                case OptistickSmart _:
                    _genericOptistick = (OptistickSmart) App.CommsConnection;
                    break;
                case Optistick2 _:
                    _genericOptistick = (Optistick2) App.CommsConnection;
                    break;
                default:
                    throw new Exception("Comms object is not an optistick");
            }

            // Subscribes to the shared connection; ForwardProgress stops it while the page is hidden.
            App.CommsConnection.OptibusMessageProgress += Optistick_OptibusMessageProgress;
        }

        /// <summary>
        /// Starts again (true) or stops (false) forwarding the connection's progress, so a page that
        /// is left is not kept and updated by a connection that lives on.
        /// </summary>
        internal void ForwardProgress(bool forward)
        {
            var connection = (Connection)_genericOptistick;
            // Removing first means repeated calls with true never add the handler twice. Removing
            // a handler that is not subscribed has no effect.
            connection.OptibusMessageProgress -= Optistick_OptibusMessageProgress;
            if (forward)
                connection.OptibusMessageProgress += Optistick_OptibusMessageProgress;
        }


        /// <summary>
        /// Called by the connection with a running count and a total, and passes both unchanged to
        /// the event for the transfer that _fileType now marks.
        /// </summary>
        private void Optistick_OptibusMessageProgress(int currentValue, int total)
        {
            switch (_fileType)
            {
                case Optitools_fileType.E_Parameters:
                    EDriveProgress?.Invoke(currentValue, total);
                    break;
                case Optitools_fileType.P_Parameters:
                    PDriveProgress?.Invoke(currentValue, total);
                    break;
                case Optitools_fileType.V_Parameters:
                    VDriveProgress?.Invoke(currentValue, total);
                    break;
                case Optitools_fileType.PLC_Program:
                    PLCProgress?.Invoke(currentValue, total);
                    break;
                case Optitools_fileType.Scope_Data:
                case Optitools_fileType.Other:
                case Optitools_fileType.driveCodeOutOfRange:
                    //Do nothing
                    break;
                // Any value not listed above throws from inside the connection's progress
                // callback.
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }


        internal event EventHandler eParametersReadFinished;
        internal event EventHandler pParametersReadFinished;
        internal event EventHandler vParametersReadFinished;
        internal event EventHandler plcReadFinished;

        /// <summary>
        /// Each branch sets _fileType before awaiting, so progress from that read reaches the
        /// matching event. The finished events pass the read result as sender. Sets whose feature
        /// is off keep their default fields in the returned object.
        /// </summary>
        internal async Task<OptistickFileBytes> GetOptistickContents()
        {
            //Creates an object of all the parameters found in the connected optistick
            //0 of each parameter and the status object are used when
            //(By Copy Stick Process) the files are not to be used. i.e. Optistick doesn't support VS5
            var data = new OptistickFileBytes();

            if (App.Features.Supports_E)
            {
                _fileType = Optitools_fileType.E_Parameters;
                var theResult = await _genericOptistick.ReadParameterSet_E();
                data.EDrive = theResult.Drive;
                data.EDriveStatus = theResult.Status;
                eParametersReadFinished?.Invoke(theResult, new EventArgs());
            }

            if (App.Features.Supports_P)
            {
                _fileType = Optitools_fileType.P_Parameters;
                var theResult = await _genericOptistick.ReadParameterSet_P();
                data.PDrive = theResult.Drive;
                data.PDriveStatus = theResult.Status;
                pParametersReadFinished?.Invoke(theResult, new EventArgs());
            }

            // The V set is read only from an OptistickSmart, even when Eco is supported.
            if (App.Features.Supports_Eco && _genericOptistick is OptistickSmart)
            {
                _fileType = Optitools_fileType.V_Parameters;
                var theResult = await _genericOptistick.ReadParameterSet_V();
                data.VDrive = theResult.Drive;
                data.VDriveStatus = theResult.Status;
                vParametersReadFinished?.Invoke(theResult, new EventArgs());
            }

            if (App.Features.Supports_PLC)
            {
                _fileType = Optitools_fileType.PLC_Program;
                var theResult = await _genericOptistick.ReadPLC();
                data.PLCBytes = theResult.PlcBytes;
                data.PlcStatus = theResult.Status;
                plcReadFinished?.Invoke(theResult, new EventArgs());
                // Only the PLC branch resets _fileType to Other. When PLC is unsupported,
                // _fileType keeps the last set read.
                _fileType = Optitools_fileType.Other;
            }

            return data;
        }


        internal event EventHandler eParametersWriteFinished;
        internal event EventHandler pParametersWriteFinished;
        internal event EventHandler vParametersWriteFinished;
        internal event EventHandler plcWriteFinished;

        /// <summary>
        /// Writes each non-null set that the features allow, in the order E, P, V, PLC. The first
        /// failed write stops the rest, because isOk gates every later stage; for example, if the P
        /// write returns false, V and PLC are skipped and false is returned. With nothing to write
        /// it returns true. Finished events fire after each attempt, whether it succeeded or not,
        /// with null sender and args.
        /// </summary>
        internal async Task<bool> SetOptistickContents(OptistickFileBytes dataToWrite)
        {
            //Inverse of the GetOptiStickContents()
            var isOk = true;

            if (dataToWrite.EDrive != null && App.Features.Supports_E)
            {
                _fileType = Optitools_fileType.E_Parameters;
                isOk = await _genericOptistick.WriteParameterSet_E(dataToWrite.EDrive);
                eParametersWriteFinished?.Invoke(null, null);
                await Task.Delay(250); //Just to be nice with optibus sent messages
            }

            if (dataToWrite.PDrive != null & isOk && App.Features.Supports_P)
            {
                _fileType = Optitools_fileType.P_Parameters;
                isOk = await _genericOptistick.WriteParameterSet_P(dataToWrite.PDrive);
                pParametersWriteFinished?.Invoke(null, null);
                await Task.Delay(250); //Just to be nice with optibus sent messages
            }

            if (dataToWrite.VDrive != null & isOk && App.Features.Supports_Eco)
            {
                _fileType = Optitools_fileType.V_Parameters;
                isOk = await _genericOptistick.WriteParameterSet_V(dataToWrite.VDrive);
                vParametersWriteFinished?.Invoke(null, null);
                await Task.Delay(250); //Just to be nice with optibus sent messages
            }

            if (dataToWrite.PLCBytes != null & isOk && App.Features.Supports_PLC)
            {
                _fileType = Optitools_fileType.PLC_Program;
                isOk = await _genericOptistick.WritePLC(dataToWrite.PLCBytes);
                plcWriteFinished?.Invoke(null, null);
            }

            return isOk;
        }


        internal async Task<string> GetOptistickName()
        {
            return await _genericOptistick.ReadName();
        }


        internal async Task<bool> SetOptistickName(string name)
        {
            return await _genericOptistick.WriteName(name);
        }


        internal string GetOptistickMac()
        {
            //Will return null if it's an original optistick
            var optistickSmart = _genericOptistick as OptistickSmart;
            return optistickSmart?.MacAddress;
        }


        internal ulong GetOptistickSerialNumber()
        {
            //Will return 0 if the comms interface is not an OptistickSmart
            switch (_genericOptistick)
            {
                case OptistickSmart ost:
                    return ost.SerialNumber;
                default:
                    return 0;
            }
        }


        internal async Task<bool> FormatOptistickSmart()
        {
            //returns True if delete confirmed
            if (!(_genericOptistick is OptistickSmart ost))
                return false;
            // Returns true only when a reply arrives and it reports IsFormatting. Other stick
            // kinds return false before anything is sent.
            var reply = await ost.EraseParamertSets(0x8000);
            return reply != null && reply.IsFormatting;
        }


        internal async Task<bool> ResetConfigDataOptistickSmart()
        {
            if (!(_genericOptistick is OptistickSmart ost))
                return false;
            var reply = await ost.ResetConfigDataOptistickSmart();
            return reply != null && reply.IsFormatting;
        }


        internal async Task<bool> EraseOptistickData(Type fileToErase)
        {
            //Erases the file on the memory card. Doesn't format the card
            if (!(_genericOptistick is OptistickSmart ost))
                return false;

            // Each file type maps to one bit: E 1, P 2, V 4, PLC 8. An unlisted type leaves 0,
            // which is still sent, and the method then falls through to return false.
            ushort msgbit = 0;
            if (fileToErase == typeof(CopyStick.CopyStickEDriveDataSet))
                msgbit = 1;
            else if (fileToErase == typeof(CopyStick.CopyStickPDriveDataSet))
                msgbit = 2;
            else if (fileToErase == typeof(CopyStick.CopyStickVDriveDataSet))
                msgbit = 4;
            else if (fileToErase == typeof(CopyStick.CopyStickPvDrivePLC))
                msgbit = 8;

            var reply = await ost.EraseParamertSets(msgbit);
            if (reply == null)
                return false;

            // The result is the erase flag for the requested set only; for example,
            // CopyStickVDriveDataSet sends 4 and returns reply.IsErasing_V.
            if (fileToErase == typeof(CopyStick.CopyStickEDriveDataSet))
                return (reply.IsErasing_E);

            if (fileToErase == typeof(CopyStick.CopyStickPDriveDataSet))
                return (reply.IsErasing_P);

            if (fileToErase == typeof(CopyStick.CopyStickVDriveDataSet))
                return (reply.IsErasing_V);

            return (fileToErase == typeof(CopyStick.CopyStickPvDrivePLC) && reply.IsErasing_PLC);
        }
    }


    /// <summary>
    /// SetOptistickContents skips any null Drive or PLCBytes entry. The status fields are filled
    /// only by GetOptistickContents.
    /// </summary>
    internal class OptistickFileBytes
    {
        internal DriveDetails EDrive;
        internal TransferStatus EDriveStatus;
        internal DriveDetails PDrive;
        internal TransferStatus PDriveStatus;
        internal DriveDetails VDrive;
        internal TransferStatus VDriveStatus;
        internal byte[] PLCBytes;
        internal TransferStatus PlcStatus;
    }


    /// <summary>
    /// Adds no members of its own. As an ObservableCollection, it raises the change notifications
    /// that bound views use to refresh.
    /// </summary>
    public class BleFileDetailsCollection : System.Collections.ObjectModel.ObservableCollection<BleFileDetails>
    {
    }
}
