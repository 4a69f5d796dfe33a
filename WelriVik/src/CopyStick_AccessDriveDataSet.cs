/*
 * Reads a drive's Group 0, user-default, parameter and PLC data in blocks of messages over
 * Bluetooth and turns the results into file bytes. ReadMode is the shared selector. Each Read*
 * method sets it and calls GetDataSet. GetDataSet maps every loop step to a wrapped table index,
 * asks the overridable CreateReadRequestMessage for a request, collects eight values per bulk
 * reply, and then stores the outcome in the slot that ReadMode names. Subclasses supply the
 * message counts, the offsets and the request builders. GetCompressedBytesFromStick runs the Group
 * 0, user-default and parameter reads in that order, decodes the drive identity and builds the
 * bytes, while SavePLCFromStick does the same for PLC data, both reporting to the passed progress
 * item.
 */
using System;
using System.Collections.Generic;
using ES_CommonLibrary.ES_CommonLibrary;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using ES_Bluetooth_Comms.ES_Bluetooth_Comms;
using ES_Bluetooth_Comms;
using Xamarin.Forms;
using MoreLinq;
using static WelriVik.OptiBlue_ExceptionHelper;
using WelriVik.Globalisation;

namespace WelriVik
{
    public class CopyStick_AccessDriveDataSet
    {
        /// <summary>
        /// Picks which counts, offsets, request builder, result slot and error slot are used during
        /// a read; Inactive makes every per-mode helper return 0 or do nothing.
        /// </summary>
        public enum E_ReadMode
        {
            Inactive,
            Param,
            Group0,
            UserDefaults,
            PLC
        }

        /// <summary>
        /// Must be set before GetDataSet runs, because GetIndexCount, GetIndex,
        /// CreateReadRequestMessage, SetTransferResult and SetErrorCode all branch on it.
        /// </summary>
        public E_ReadMode ReadMode;

        /// <summary>
        /// Outcome of the most recent read of each kind, written only through SetTransferResult;
        /// GetCompressedBytesFromStick also overwrites TransferResult_Param to carry failures from
        /// the Group 0 and user-default steps.
        /// </summary>
        public TransferStatus TransferResult_Param ;
        public TransferStatus TransferResult_Group0 ;
        public TransferStatus TransferResult_UserDefaults;
        public TransferStatus TransferResult_PLC ;

        /// <summary>
        /// Accumulators that GetDataSet replaces with new lists at its start; the int list serves
        /// Param, Group 0 and user defaults alike, depending on ReadMode, and the Read* methods
        /// hand the list object itself to the result fields below.
        /// </summary>
        public List<byte> workingValues_PLC = new List<byte>();
        public List<int> WorkingValues_Param_Default_G0 = new List<int>();

        public string drivetypeName = "";
        public string outputPhases = "";
        /// <summary>
        /// Hex digits with no prefix, such as "1A"; "0x" is prepended before the value is parsed or
        /// matched against drive codes.
        /// </summary>
        public string Size_Voltage_Power_Code = "0";
        /// <summary>
        /// Filled from the working lists by the Read* methods; Group0Values, UserDefaultValues and
        /// PLCValues become null when their read returns NoData or fails.
        /// </summary>
        public List<int> ParameterValues = new List<int>();
        public List<int> Group0Values = new List<int>();
        public List<int> UserDefaultValues;
        public List<byte> PLCValues = new List<byte>();





        /// <summary>
        /// Each subclass constructor sets these; the count is the last loop index in GetDataSet, so
        /// count + 1 requests are sent, and GetIndex adds the offset to every loop index.
        /// </summary>
        public int MessageCount_Param;
        public int MessageOffset_Param;
        public int MessageCount_Group0;
        public int MessageOffset_Group0;
        public int MessageCount_PLC;
        public int MessageOffset_PLC;
        public int MessageCount_UserDefaults;
        public int MessageOffset_UserDefaults;

        /// <summary>
        /// Set only by the subclass ReadParameterSet overrides, from the parameter block.
        /// </summary>
        public int driveTypeInt;

        public DriveTypeEnum drivetype = DriveTypeEnum.Edrive;
        public double softwareVersion;

        /// <summary>
        /// Text from an error reply, stored by SetErrorCode in the slot chosen by ReadMode at the
        /// time of the failure.
        /// </summary>
        public string ErrorCode_Param = "";
        public string ErrorCode_Group0 = "";
        public string ErrorCode_PLC = "";
        public string ErrorCode_UserDefaults = "";

        /// <summary>
        /// Used by the subclass CreateReadRequestMessage overrides to build the drive-specific read
        /// requests.
        /// </summary>
        public ES_Bluetooth_Comms.ES_Bluetooth_Comms.OptiBusMessageBuilder builder = new ES_Bluetooth_Comms.ES_Bluetooth_Comms.OptiBusMessageBuilder();
        DDF_functions ddfFunctions = new DDF_functions();

        /// <summary>
        /// Param, Group 0 and PLC start at Success so the checks in GetCompressedBytesFromStick
        /// begin from a non-failure state.
        /// </summary>
        public CopyStick_AccessDriveDataSet() //Constructor class
        {
            // Initialize Enums and Values
            TransferResult_Param = TransferStatus.Success;
            TransferResult_Group0 = TransferStatus.Success;
            TransferResult_PLC = TransferStatus.Success;
            
        }

        /// <summary>
        /// The base returns null for every index, so on this class alone GetDataSet reports NoData;
        /// the overrides also return null for modes they do not support.
        /// </summary>
        public virtual ES_Bluetooth_Comms.ES_Bluetooth_Comms.OptiBusMessage CreateReadRequestMessage(int i)
        {
            return null;
        }

        /// <summary>
        /// Routes the outcome to the field for the current ReadMode; in Inactive mode the result is
        /// dropped.
        /// </summary>
        public void SetTransferResult(TransferStatus TransferResult)
        {
            switch (ReadMode)
            {
                case E_ReadMode.Inactive:
                    break;
                case E_ReadMode.Group0:
                    TransferResult_Group0 = TransferResult;
                    break;
                case E_ReadMode.Param:
                    TransferResult_Param = TransferResult;
                    break;
                case E_ReadMode.UserDefaults:
                    TransferResult_UserDefaults = TransferResult;
                    break;
                case E_ReadMode.PLC:
                    TransferResult_PLC = TransferResult;
                    break;
            }
        }
        /// <summary>
        /// Same routing as SetTransferResult, for error text; in Inactive mode nothing is stored.
        /// </summary>
        public void SetErrorCode (string errorCode)
        {
            switch (ReadMode)
            {
                case E_ReadMode.Inactive:
                    break;
                case E_ReadMode.Group0:
                    ErrorCode_Group0 = errorCode;
                    break;
                case E_ReadMode.Param:
                    ErrorCode_Param = errorCode;
                    break;
                case E_ReadMode.UserDefaults:
                    ErrorCode_UserDefaults = errorCode;
                    break;
                case E_ReadMode.PLC:
                    ErrorCode_PLC = errorCode;
                    break;
            }
        }

        /// <summary>
        /// Returns the highest loop index for the current mode, which is the mode's MessageCount,
        /// or 0 when Inactive.
        /// </summary>
        public int GetIndexCount()
        {
            switch (ReadMode)
            {
                case E_ReadMode.Inactive:
                    {
                        return 0;
                    }
                case E_ReadMode.Group0:
                    {
                        return MessageCount_Group0;
                    }
                case E_ReadMode.Param:
                    {
                        return MessageCount_Param;

                    }
                case E_ReadMode.UserDefaults:
                    {
                        return MessageCount_UserDefaults;
                    }
                    
                case E_ReadMode.PLC:
                    {
                        return MessageCount_PLC;
                    }
                default:
                    {
                        return 0;
                    }
            }

           }

        /// <summary>
        /// Maps a loop step to a table index by adding the mode's offset and wrapping negative sums
        /// into the 256-entry table.
        /// </summary>
        public int GetIndex(int i)
        {
            int index0 = 0;
            int outVal = 0;

            switch (ReadMode)
            {
                case E_ReadMode.Inactive:
                    {
                        return 0;
                    }
                case E_ReadMode.Group0:
                    {
                        index0 = MessageOffset_Group0;
                        break;
                    }
                case E_ReadMode.Param:
                    {
                        index0 = MessageOffset_Param;
                        break;
                    }
                case E_ReadMode.UserDefaults:
                    {
                        index0 = MessageOffset_UserDefaults;
                        break;
                    }
                case E_ReadMode.PLC:
                    {
                        index0 = MessageOffset_PLC;
                        break;
                    }
            }

            // With offset -2: i = 0 gives 256 + 0 - 2 = 254, i = 1 gives 255, and i = 2 gives 0;
            // with offset 100, i = 3 gives 103. Only sums down to -256 wrap into range.
            if ((index0 + i) < 0)
            {
                // message Offset values give us an overlap / roll over in the CopyStick Parameter table (256 / FF)
                // This should be always a minus value

                outVal = 256 + i + index0;
            }
            else
            {
                // message Offset values are used when the DCC drive and OptiSTick have different Parameter Sets
                outVal = index0 + i;
            }
            return outVal;
        }

        /// <summary>
        /// The base always reports failure; the overrides also fill drivetypeName, softwareVersion,
        /// drivetype and Size_Voltage_Power_Code, which GetCompressedBytesFromStick needs.
        /// </summary>
        public virtual async Task<bool> ReadParameterSet(Master_ListView_Item ProgressBar)
        {
            return false;

        }
       
        /// <summary>
        /// Returns true for Success and NoData and false for failure; any exception is swallowed
        /// and leaves false.
        /// </summary>
        public virtual async Task<bool> ReadUserDefaults(Master_ListView_Item ProgressBar)
        {
            bool bRetVal = false;
            try
            {
                ReadMode = E_ReadMode.UserDefaults;

                await GetDataSet(ProgressBar);
                switch (TransferResult_UserDefaults)
                {
                    case TransferStatus.Success:
                        // The list can be taken by reference because GetDataSet creates a new one
                        // on its next call rather than clearing this one.
                        UserDefaultValues = WorkingValues_Param_Default_G0;
                        bRetVal = true;
                        break;
                    case TransferStatus.NoData:
                        // User defauts no supported by the drive, then return NO data, indicating no error, just no transfer
                        ProgressBar.Progress += MessageCount_UserDefaults;
                        UserDefaultValues = null;
                        bRetVal = true;
                        break;
                    default:
                        // On failure the bar jumps to its end so that the UI shows the step as
                        // finished.
                        ProgressBar.Progress = ProgressBar.EndRange;
                        UserDefaultValues = null;
                        bRetVal = false;
                        break;
                }
            }
            catch
            {
            }
            return bRetVal;
        }

        /// <summary>
        /// Same pattern as ReadUserDefaults; GetCompressedBytesFromStick later drops the first 16
        /// values of a successful result.
        /// </summary>
        public virtual async Task<bool> ReadGroup0(Master_ListView_Item ProgressBar)
        {
            bool bRetVal = false;
            try
            {
                ReadMode = E_ReadMode.Group0;

                await GetDataSet(ProgressBar);
                switch (TransferResult_Group0)
                {
                    case TransferStatus.Success:
                        Group0Values = WorkingValues_Param_Default_G0;
                        bRetVal = true;
                        break;
                    case TransferStatus.NoData:
                        // If Group0 not supported by the drive , then return NO data, indicating no error, just no transfer
                        ProgressBar.Progress += MessageCount_Group0;
                        Group0Values = null;
                        bRetVal = true;
                        break;
                    default:
                        ProgressBar.Progress = ProgressBar.EndRange;
                        Group0Values = null;
                        bRetVal = false;
                        break;
                }
            }
            catch
            {
            }
            return bRetVal;
        }

        /// <summary>
        /// Same pattern as the other readers, but it collects the PLC bytes taken from each bulk
        /// reply.
        /// </summary>
        public virtual async Task<bool> ReadPLC(Master_ListView_Item ProgressBar)
        {
            bool bRetVal = false;
            try
            {
                ReadMode = E_ReadMode.PLC;

                await GetDataSet(ProgressBar);
                switch (TransferResult_PLC)
                {
                    case TransferStatus.Success:
                        PLCValues = workingValues_PLC;
                        bRetVal = true;
                        break;
                    case TransferStatus.NoData:
                        // No PLC values, then return NO data, indicating no error, just no transfer
                        ProgressBar.Progress += MessageCount_PLC;
                        PLCValues = null;
                        bRetVal = true;
                        break;
                    default:
                        ProgressBar.Progress = ProgressBar.EndRange;
                        PLCValues = null;
                        bRetVal = false;
                        break;
                }
            }
            catch
            {
            }
            return bRetVal;
        }

        /// <summary>
        /// Always returns true; the caller learns the outcome only through the field that
        /// SetTransferResult writes for the current ReadMode.
        /// </summary>
        public async Task<bool> GetDataSet(Master_ListView_Item ProgressBar)
        {
            // Stays Success only if every index has a request and every reply is a bulk read.
            TransferStatus TransferResult = TransferStatus.Success;

            //Increment ArrayList for each of the calls made
            WorkingValues_Param_Default_G0 = new List<int>();
            // Fresh lists are needed because a previous read's list may now be owned by
            // ParameterValues, Group0Values or UserDefaultValues.
            workingValues_PLC = new List<byte>();

            // ACCESS - OptiBus Version

            for (int i = 0; i <= GetIndexCount(); i++)
            {
                // The loop runs from 0 through GetIndexCount inclusive, so a count of 15 sends 16
                // requests, at loop indices 0 to 15.
                int correctedIndex = GetIndex(i);

                OptiBusMessage msgSend = CreateReadRequestMessage(correctedIndex);

                // A missing request marks NoData but does not stop the loop, so NoData remains the
                // result even if later indices succeed, unless a later failure replaces it.
                if (msgSend == null)
                {
                    // No request defined for this index, as defined in the 
                    // base parameter map and the DCC map
                    TransferResult = TransferStatus.NoData;
                    continue;
                }

                try
                {
                    OptiBusMessage reply = null;

                    
                    
                        reply = await App.BTComms.SendAndReceiveMessage(msgSend, 1000);
                    
                    

                    // A null reply counts as a comms failure and ends the read.
                    if (reply == null)
                    {
                        TransferResult = TransferStatus.FailureComms;
                        break;
                    }

                    // A bulk reply always adds exactly eight values plus its PLC bytes and
                    // advances the bar by one; reply types other than bulk and error add nothing,
                    // and the loop simply continues.
                    if (reply is OptiBusParameterBulkReadMessageReply)
                    {
                        OptiBusParameterBulkReadMessageReply rcvMsg = (OptiBusParameterBulkReadMessageReply)reply;

                        uint replyCommand = rcvMsg.getCommand();
                        uint replyindex = rcvMsg.getIndex();
                        // Values are appended in reply order, so after 16 replies the list holds
                        // 128 values and reply k supplies positions k*8 to k*8+7.
                        for (int idx = 0; idx < 8; idx++)
                        {
                            WorkingValues_Param_Default_G0.Add(rcvMsg.getParameterValue(idx));
                        }

                        // Collect PLC
                        workingValues_PLC.AddRange(rcvMsg.getPlcValues());
                        
                        ProgressBar.Progress += 1;

                    }
                    else if (reply is OptiBusErrorMessageReply)
                    {
                        OptiBusErrorMessageReply rcvMsg = (OptiBusErrorMessageReply)reply;

                        
                        // Check if there is an Error
                        // Reply of Invalid Index (ER 20) is not an error , it is just the end of the Param Map
                        if ( rcvMsg.GetErrorCode() == 20)
                        {
                            TransferResult = TransferStatus.NoData;
                            break;
                        }
                        else
                        {
                            // Any error code other than 20 is a failure, and its message is kept
                            // in the error slot of the current mode.
                            TransferResult = TransferStatus.FailureComms;
                            SetErrorCode(rcvMsg.GetErrorMessage());
                            break;
                        }
                    }
                }
                catch
                {
                    // Exceptions from sending or from decoding the reply are treated as comms
                    // failures.
                    TransferResult = TransferStatus.FailureComms;
                    break;
                }
            }
            // Stores the outcome in the field of the current ReadMode, from which the Read*
            // methods pick it up.
            SetTransferResult(TransferResult);
            return true;
        }           

        /// <summary>
        /// Returns the file bytes only when every step succeeds and the drive decodes; otherwise it
        /// returns null and reports the reason through the status and detail of currentTransfer.
        /// </summary>
        public async Task<byte[]> GetCompressedBytesFromStick(string fileName, BLE_FileDetails currentTransfer, string extension)
        {
            fileHelper fTranfer = new fileHelper();
            string currentTransferFileName = "" ;


            
            // The bar spans all three reads, for example 33 + 15 + 15 = 63 for the E drive counts
            // and 33 + 39 + 39 = 111 for the P drive counts.
            currentTransfer.EndRange = MessageCount_Group0 + MessageCount_UserDefaults + MessageCount_Param;
            currentTransfer.Status = ProgessBar_inline_TransferStatus.Active;
            currentTransfer.Progress = 0;
            currentTransfer.IsProgressEnabled = true;

            currentTransfer.Detail = Resource.ReadingGroup0;
            // A failed Group 0 read is written into TransferResult_Param so that the later steps
            // are skipped and the final status shows the failure.
            if (!await ReadGroup0(currentTransfer))
                TransferResult_Param = TransferStatus.FailureComms;
            if (TransferResult_Param != TransferStatus.FailureComms)
            {
                currentTransfer.Detail = Resource.ReadingUserDefaults;
                if (!await ReadUserDefaults(currentTransfer))
                    TransferResult_Param = TransferStatus.FailureComms;
            }
            if (TransferResult_Param != TransferStatus.FailureComms)
            {
                currentTransfer.Detail = Resource.ReadingParameters;
                // Parameters are read last; the drive identity fields this read fills feed the
                // decode below.
                if (!await ReadParameterSet(currentTransfer))
                    TransferResult_Param = TransferStatus.FailureComms;
            }

            byte[] compressed = null;



            // Decoding is skipped when the parameter read returned no data or when any step
            // failed.
            if (TransferResult_Param != TransferStatus.NoData &&
                TransferResult_Param != TransferStatus.FailureComms)
            {
                int endParIndex;

                // Group0 is included - unique UD values will then end up in the file

                List<int> li = null;
                // With the Group 0 offset of -2, the first 16 values are the two replies from
                // wrapped indices 254 and 255; a list shorter than 16 values throws here, and
                // nothing in this method catches it.
                if (Group0Values != null)
                    li = Group0Values.GetRange(16, Group0Values.Count - 16);

                Parameter_Helper parhelper = new Parameter_Helper();

                // Make sure we have the correct DDF family loaded

                DriveDefinition dd = parhelper.GetDriveDefinition(drivetypeName, softwareVersion.ToString(), ddfFunctions.ParseHexValue("0x" + Size_Voltage_Power_Code));
                if (dd == null)
                {
                    TransferResult_Param = TransferStatus.DriveNotSupported;
                }
                else
                {

                    // Drive Driectory names - pick up key parameters
                    int begPar= (drivetype == DriveTypeEnum.Edrive) ? 101 : 290;
                    endParIndex = (drivetype == DriveTypeEnum.Edrive) ? 116 : 305; 

                    // get the drive name from the relevent parameters                    
                    string driveNameString = "";
                    for (int i = begPar; i <= endParIndex; i++)
                    {
                        byte[] nameBytes = parhelper.IntToDataArray(ParameterValues[i]);
                        driveNameString += GetString(nameBytes);
                    }

                    // String of drive type into 3 phase or 1 phase for the OutPut
                    string outPhases = "3ph";
                    // Output phases come from the drive type name, not from the outputPhases
                    // field.
                    if (drivetypeName.Contains("_1ph"))
                        outPhases = "1ph";


                    //Drive code connected to 4 register pairs
                    driveCodeType driveType = null;
                    // Takes the first drive code whose string equals "0x" plus the size code
                    // exactly, so the case of the hex letters must match.
                    driveCodeType[] dcArray = dd.paramSet[0].driveCode;


                    foreach (driveCodeType state in dcArray)
                    {
                        if (state.code == "0x" + Size_Voltage_Power_Code)
                        {
                            driveType = state;
                            break;
                        }
                    }

                    if (driveType != null)
                    {
                        // KW OR HP - We will take the KW Default.
                        bool KW = (ParameterValues[7] >> 8) == 0 ? true : false;

                        // A version of 3.5 is shown as "3.50" in the current culture; a missing
                        // power string parses as 0, using invariant culture.
                        DriveDetails drDts = new DriveDetails
                        {
                            DriveFirmwareVersion = softwareVersion.ToString( "#.00",CultureInfo.CurrentCulture),
                            DriveType = drivetype,
                            DriveTypeName = drivetypeName,  // This is a combination of the product type, the voltage and the outout phases
                            DriveRatingCode = ddfFunctions.ParseHexValue(driveType.code),
                            DriveSize = driveType.size,
                            DriveName = driveNameString,
                            PowerRating = double.Parse( (KW == true ? driveType.power_kW : driveType.power_HP)??"0", CultureInfo.InvariantCulture),
                            IsKw = KW,
                            SupportsBulkTransfer = dd.paramSet[0].supportsBulkTransfer,
                            OutPhase = outPhases,
                            Drive_Definition = dd
                        };
                        
                        // The name is used only on the success path, where it becomes
                        // DefaultFileName.
                        currentTransferFileName = drDts.FileName + extension;
                        // Create OptiStick file contents
                        compressed = parhelper.GetParameterSetFromOptiStick(li, ParameterValues, UserDefaultValues, drDts);

                    }
                    else
                    {
                        // A drive definition was found, but none of its codes matches the size
                        // code read from the drive.
                        TransferResult_Param = TransferStatus.FailureDecode;
                    }
                }
            }

            // If nothing advanced the bar, for example when every block returned NoData, progress
            // and end range both become 1 so the bar shows complete.
            if (currentTransfer.Progress == 0)
                currentTransfer.Progress = currentTransfer.EndRange = 1;


            // Update Block 0 of screen.
            switch (TransferResult_Param)
            {
                // ErrorCode_Param holds text only when the failure happened during the parameter
                // read; errors from the Group 0 and user-default reads are kept in their own
                // fields.
                case TransferStatus.FailureComms:
                    currentTransfer.Detail = Resource.Transfer_Failure +" "+ErrorCode_Param;
                    currentTransfer.Status = ProgessBar_inline_TransferStatus.Failure;
                    break;
                case TransferStatus.FailureDecode:
                    currentTransfer.Detail = Resource.Transfer_Failure_Decode;
                    currentTransfer.Status = ProgessBar_inline_TransferStatus.Failure;
                    break;
                case TransferStatus.NoData:
                    currentTransfer.Detail = Resource.OptiStick_FileTransfer_NoData;
                    currentTransfer.Status = ProgessBar_inline_TransferStatus.InActive;
                    break;
                // This method does not write the bytes anywhere; the caller receives them together
                // with DefaultFileName.
                case TransferStatus.Success:
                    currentTransfer.Status = ProgessBar_inline_TransferStatus.Success;

                    currentTransfer.Detail = Resource.Transfer_DataNotSaved;
                    try
                    {
                        // If this assignment throws, the status changes to a failure, but the
                        // compressed bytes are still returned.
                        currentTransfer.DefaultFileName = currentTransferFileName;
                    }
                    catch
                    {
                        // Unable to save file to OptiStick
                        TransferResult_Param = TransferStatus.FailureSave;
                        currentTransfer.Detail = Resource.Transfer_Failure;
                        currentTransfer.Status = ProgessBar_inline_TransferStatus.Failure;
                    }

                    break;
                // Statuses not listed in this switch leave the detail and status as the reads set
                // them.
                case TransferStatus.DriveNotSupported:
                    currentTransfer.Detail = Resource.Generic_DriveNotSupported;
                    currentTransfer.Status = ProgessBar_inline_TransferStatus.Failure;
                    break;
            }

            return compressed;
        }


        /// <summary>
        /// Reads the PLC block and, on success, sets the program type on currentTransfer and
        /// compresses the data; it returns null on any other outcome.
        /// </summary>
        public async Task<byte[]> SavePLCFromStick(string fileName, BLE_FileDetails currentTransfer, string extension)
        {

            var assembly = typeof(Branding).GetTypeInfo().Assembly;
            assembly.GetManifestResourceNames();


            fileHelper fTranfer = new fileHelper();

            PLC_helper PLC_help = new PLC_helper();

            byte[] compressed = null; //ref string file

            
            // The bar spans the PLC message count, for example 132 for the PV reader.
            currentTransfer.EndRange = MessageCount_PLC;
            currentTransfer.Status = ProgessBar_inline_TransferStatus.Active;
            currentTransfer.Progress = 0;
            currentTransfer.IsProgressEnabled = true;

            currentTransfer.Detail = Resource.ReadingPLC;
            // The return value is ignored; the switch below uses TransferResult_PLC instead.
            await ReadPLC(currentTransfer);

            // Check for no values return from the dirve. THis could /would affect the compressed array
            if (currentTransfer.Progress == 0)
                currentTransfer.Progress = currentTransfer.EndRange = 1;

            switch (TransferResult_PLC)
            {
                case TransferStatus.FailureComms:
                    currentTransfer.Title = Resource.OptiStick_FileType_PLC_PV;
                    currentTransfer.Detail = Resource.Transfer_Failure +" "+ErrorCode_Param;
                    currentTransfer.Status = ProgessBar_inline_TransferStatus.Failure;
                    break;
                case TransferStatus.FailureDecode:
                    currentTransfer.Title = Resource.OptiStick_FileType_PLC_PV;
                    currentTransfer.Detail = Resource.Transfer_Failure_Decode;
                    currentTransfer.Status = ProgessBar_inline_TransferStatus.Failure;
                    break;
                case TransferStatus.NoData:
                    currentTransfer.Title = Resource.OptiStick_FileType_PLC_PV;
                    currentTransfer.Detail = Resource.OptiStick_FileTransfer_NoData;
                    currentTransfer.Status = ProgessBar_inline_TransferStatus.InActive;
                    break;
                case TransferStatus.Success:
                    currentTransfer.Status = ProgessBar_inline_TransferStatus.Success;
                    currentTransfer.Detail = Resource.Transfer_DataNotSaved;

                    // Byte 21 selects the program type, the first 80 bytes (the comment header)
                    // are dropped before compression, and byte 3 supplies the full comment size.
                    try
                    {
                        // Drive program type: 04 = P, 08 = V, 0c = P&V

                        List<byte> li = null;
                         
                        // A value of 4 gives P, 8 gives V, and 12 or any other value gives PV.
                        switch (PLCValues[21])
                        {
                            case 4:
                                currentTransfer.dataStatusPLC = DataStatusPLC.P_Drive;
                                currentTransfer.Title = Resource.OptiStick_FileType_PLC_P;
                                break;
                            case 8:
                                currentTransfer.dataStatusPLC = DataStatusPLC.V_Drive;
                                currentTransfer.Title = Resource.OptiStick_FileType_PLC_V;
                                break;
                            case 12:
                            default:    // active
                                currentTransfer.dataStatusPLC = DataStatusPLC.PV_Drive;
                                currentTransfer.Title = Resource.OptiStick_FileType_PLC_PV;
                                break;
                        }

                        // Strip off the Comment header to speed up the compression

                        li = PLCValues.GetRange(80, PLCValues.Count - 80);
                        // For all comment size, please use the untruncatered comment size
                        int commentDataSize = PLCValues[3];

                        // Read the Dataset - generate a list of key values plus a compressed array

                        compressed = PLC_help.CompressPLCToBytes(null, li, commentDataSize);
                    }
                    catch
                    {
                        // Unable to save file to OptiStick
                        TransferResult_Param = TransferStatus.FailureSave;
                        // Any exception in the block above lands here, for example from GetRange
                        // when there are fewer than 80 PLC bytes; the bar is marked failed and
                        // null is returned.
                        currentTransfer.Detail = Resource.Transfer_Failure;
                        currentTransfer.Status = ProgessBar_inline_TransferStatus.Failure;
                    }

                    break;
            }

            return compressed;
        }






        /// <summary>
        /// Treats each byte as one ASCII hex digit and turns each pair into a character, dropping
        /// NULs; the bytes 0x34 0x31 0x30 0x30 read as "4100" and give "A".
        /// </summary>
        public string GetString(byte[] bytes)
        {
            string outString = "";
            string tempString;

            //  Convert bytes to string
            for (int lp = 0; lp < bytes.Length; lp++)
                outString += (char)bytes[lp];

            //  Turn that string of Hexadecimal values into ASCII characters.
            tempString = "";
            // Steps in pairs; an odd-length input throws IndexOutOfRangeException on the final
            // pair.
            for (int lp = 0; lp < outString.Length; lp += 2)
            {
                // make string hex numeric values,

                string nextChar;
                // Non-hex characters make int.Parse throw FormatException.
                nextChar = ((char)(int.Parse(outString[lp] + "" + outString[lp + 1], System.Globalization.NumberStyles.HexNumber))).ToString();

                // add if not a space
                if (nextChar != "\0")
                    tempString += nextChar;
            }

            return tempString;
        }

    }

}
