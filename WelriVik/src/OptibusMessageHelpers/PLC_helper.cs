/*
 * Moves PLC programs between drives and compressed files over App.CommsConnection. A program is
 * 2048 bytes. On disk it sits in a longer layout where each byte is shifted by two key bytes and
 * its own position, followed by a header, and the whole is compressed. Loading decompresses, runs
 * DecriptionPlcProgram, then GetPLCDetailsFromBytes, which also splits the program into 128 write
 * packets. Saving runs SavePLC through EncryptionPlcProgram and then compresses. ReadPLCFromDrive
 * reads 128 packets and round-trips them through the same encode and decode path; SendPLCToDrive
 * checks a loaded header against the drive before writing the packets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using WelriVik.Globalisation;
using WelriVik.Helpers;
using WelriVik.optibus;
using WelriVik.Screens;
using static WelriVik.optibus.OptiBusMessageBuilder;

namespace WelriVik.OptibusMessageHelpers
{    
    class PLC_helper
    {
        /// <summary>
        /// Builds every request this class sends, and is also used to reach GetAsciiBytes when
        /// packets are formed.
        /// </summary>
        private OptiBusMessageBuilder _builder;
        private fileHelper _fileHelper;
        /// <summary>
        /// Supplies the checksum byte conversion and the joining of per-byte arrays into packets.
        /// </summary>
        private Parameter_Helper _parameterHelper = new Parameter_Helper();

        internal PLC_helper()
        {            
            _builder = new OptiBusMessageBuilder();                        
            _fileHelper = new fileHelper();
        }

        /// <summary>
        /// Sends routine index 255 with a blank 32-byte payload to the drive at address. Only a
        /// write-routine reply counts as success; an error reply or any other response gives false.
        /// </summary>
        internal async Task<bool> ErasePLCProgram(int address)
        {
            var erase = _builder.WritePLCRoutine_P_drive(address, 255, OptiBusMessage.GenerateBlankMsg(32));
            var response = await App.CommsConnection.SendAndReceiveMessage(erase);
            if (response is OptibusWritePLCRoutineMessageReply r)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns null when the file is missing or reads as null. The name is used as given,
        /// without adding the PLC extension, unlike ReadPlcFromFile.
        /// </summary>
        internal PLCDetails OpenPLCFile(string fileName)
        {
            if (!_fileHelper.DoesFileExist(fileName)) return null;
            var compressedBytes = _fileHelper.readBytes(fileName);
            
            if (compressedBytes == null) return null;

            return DecompressBytesToPLCProg(compressedBytes);
        }

        /// <summary>
        /// Nothing here catches exceptions, so a decompressed layout shorter than 2126 bytes makes
        /// DecriptionPlcProgram read past its end.
        /// </summary>
        internal PLCDetails DecompressBytesToPLCProg(byte[] compressedBytes)
        {
            byte[] decompressedBytes = ParameterSetFileMethods.DecompressByteArray(compressedBytes);

            return GetPLCDetailsFromBytes(decompressedBytes);
        }

        /// <summary>
        /// Returns true only when every write message got a response. Each rejection below returns
        /// false before anything is sent; displayObject is the cancellation token handed to the
        /// batch send.
        /// </summary>
        internal async Task<bool> SendPLCToDrive (DriveDetails drive, string fileName, System.Threading.CancellationToken displayObject)
        {           
            PLCDetails myProgramDetails = OpenPLCFile(fileName);
            List<byte[]> plcDataBytes;

            if (myProgramDetails == null)
            {
                return false;
            }               

            // A program saved with the all-zero serial, which SavePLC always writes, passes for
            // any drive; any other serial must equal the drive's.
            if (myProgramDetails.SerialNumber != "00000000000" && myProgramDetails.SerialNumber != drive.SerialNumber)
            {
                return false; // incompatiable drive
            }
            
            // Firmware is compared as version times 100, truncated to int, so a drive at 1.5
            // counts as 150 and a program marked 160 is refused.
            if (myProgramDetails.FirmWare > (int)(drive.DriveFirmwareVersion * 100) )
            {                
                return false; // incompatiable drive
            }
            
            // A flag of 1 is what the expiry branch below writes back into the file, so an expired
            // program stays refused on later attempts.
            if (myProgramDetails.InvalidLicense == 1 )
            {
                return false; // incompatiable drive
            }
                
            // Any failure to parse the date is swallowed by the outer catch, and sending then goes
            // on as if there were no date.
            if (myProgramDetails.ExpireDate != "")
            {
                try
                {                    
                    // The en-GB culture makes the parse read the day before the month.
                    DateTime myDate = DateTime.Parse(myProgramDetails.ExpireDate, new System.Globalization.CultureInfo("en-GB"));
                    DateTime todayDate = DateTime.Now;                    

                    if (myDate < todayDate)
                    {
                        // The file is rewritten through SavePLC with license flag 1, which also
                        // replaces its serial, lock flag and date with SavePLC's fixed values. A
                        // failed write is ignored and the send is still refused.
                        try
                        {
                            //incompatiable date, invalidate plc program                            
                            WritePLCToFile(myProgramDetails.DriveType, myProgramDetails.PLCProgramBytes.ToList(), fileName, myProgramDetails.FirmWare, 1);
                        }
                        catch (Exception)
                        {                            
                        }
                        return false; 
                    }
                }
                catch 
                {                                     
                } 
            }                       

            // Each of the 128 packets from GetPLCDetailsFromBytes becomes one write request whose
            // routine index is its position, 0 to 127.
            plcDataBytes = myProgramDetails.OptibusMessageBytes;
            int plcCounter = 0;
            var msgToSend = new List<OptiBusMessage>();
            foreach (byte[] dataBytes in plcDataBytes)
            {
                var write = _builder.WritePLCRoutine_P_drive(drive.Address, plcCounter, dataBytes);
                msgToSend.Add(write);
                plcCounter++;
            }

            var responses = await App.CommsConnection.SendAndReceiveMessageList(msgToSend, true, true, displayObject);
           
            // Success is judged only by the count of responses, not by their type.
            if (responses.Count == msgToSend.Count)
            {
                return true;
            }
            else
            {
                // When responses are missing, the drive is sent display request 6 and its reply is
                // not checked.
                var displayMsg = _builder.DriveMessageDisplayRequest(drive.Address, 6);
                await App.CommsConnection.SendAndReceiveMessage(displayMsg);
                return false;
            }
        }

        /// <summary>
        /// Reads the whole program from the drive at address; drive is used only for its type name
        /// and firmware when building the layout. Returns null if any request went unanswered.
        /// </summary>
        internal async Task<PLCDetails> ReadPLCFromDrive(int address, DriveDetails drive, System.Threading.CancellationToken item)
        {
            List<byte> plc = new List<byte>();
            List<OptiBusMessage> messagesToSend = new List<OptiBusMessage>();

            // Routine indices 0 to 127 mirror the 128 packets that GetPLCDetailsFromBytes
            // produces.
            for (int plcCount = 0; plcCount < 128; plcCount++)
            {                
                var message = _builder.ReadPLCRoutine_P_drive(address, plcCount, OptiBusMessage.GenerateBlankMsg(32));                
                messagesToSend.Add(message);
            }
            var responses = await App.CommsConnection.SendAndReceiveMessageList(messagesToSend, true, true, item);
            if (responses.Count == messagesToSend.Count)
            {
                // Replies are joined in order; a reply of another type is skipped and its bytes
                // are left out of plc.
                foreach (var response in responses)
                {
                    if (response is OptibusReadPLCRoutineMessageReply r)
                    {
                        plc.AddRange(r.getPlcValues());                        
                    }
                }
                // The bytes are encoded through SavePLC and decoded again, so the result has the
                // same packet list and header fields as a program loaded from a file, with the
                // all-zero serial. EncryptionPlcProgram pads or cuts plc to 2048 bytes.
                byte[] dataBytesForFile = GetdataBytesForFile(drive, plc);
                return GetPLCDetailsFromBytes(dataBytesForFile);
            }
            else
            {                
                var displayMsg = _builder.DriveMessageDisplayRequest(address, 6); // display in loop message 
                await App.CommsConnection.SendAndReceiveMessage(displayMsg); // display in loop message
            }            
            return null;
        }

        /// <summary>
        /// Returns the decompressed raw layout, not decoded details. It reads the file if it
        /// exists, otherwise compressedBytes. Any exception, including one from a null fileName,
        /// yields null.
        /// </summary>
        internal byte[] ReadPlcFromFile(string fileName, byte[] compressedBytes)
        {
            try
            {
                if (!fileName.EndsWith(Cmn_Resource.fileEx_PLC))
                {
                    fileName += Cmn_Resource.fileEx_PLC;
                }
                byte[] byteArray = _fileHelper.Exists(fileName) ? _fileHelper.readBytes(fileName) : compressedBytes;
                return ParameterSetFileMethods.DecompressByteArray(byteArray);
            }
            catch
            {
                return null;
            }
            
        }

        /// <summary>
        /// The result is the compressed SavePLC layout that WritePLCToFile stores.
        /// </summary>
        internal byte[] CompressPLCToBytes(string drivetype, List<byte> plc, int firmwareVersion, int license = 0)
        {            
            byte[] byteInf = GetdataBytesForFile(drivetype, plc, firmwareVersion, license);
            return ParameterSetFileMethods.CompressByteArr(byteInf);
        }

        /// <summary>
        /// Drive type and firmware come from drive, with firmware scaled by 100 and truncated to
        /// int, and license 0.
        /// </summary>
        internal byte[] CompressPLCToBytes(DriveDetails drive, List<byte> plc)
        {
            return CompressPLCToBytes(drive.DriveTypeName, plc, (int)(drive.DriveFirmwareVersion * 100));
        }

        /// <summary>
        /// Appends the PLC extension when it is missing, then writes the compressed layout through
        /// fileHelper.writeBytes.
        /// </summary>
        internal void WritePLCToFile(string drivetype, List<byte> plc, string fileName, int firmwareVersion, int license = 0)
        {
            byte[] data = CompressPLCToBytes(drivetype, plc, firmwareVersion, license);            

            if (!fileName.EndsWith(Cmn_Resource.fileEx_PLC))
            {
                fileName += Cmn_Resource.fileEx_PLC;
            }            
            // Save the parameter SET in the path                
            _fileHelper.writeBytes(fileName, data); 

        }

        /// <summary>
        /// Behaves like the overload above, with drive type and firmware taken from drive and
        /// license 0.
        /// </summary>
        internal void WritePLCToFile(DriveDetails drive, List<byte> plc, string fileName)
        {
            byte[] data = CompressPLCToBytes(drive, plc);

            if (!fileName.EndsWith(Cmn_Resource.fileEx_PLC))
            {
                fileName += Cmn_Resource.fileEx_PLC;
            }
            // Save the parameter SET in the path                
            _fileHelper.writeBytes(fileName, data);

        }

        /// <summary>
        /// Probes the drive by reading routine 0 and maps the response to the three flags. It makes
        /// up to three attempts and stops at the first read reply or error reply.
        /// </summary>
        internal async Task<PLCProgramStatus> IsPLCProgramPresent(int address, DriveTypeEnum driveType)
        {
            var returnStatus = new PLCProgramStatus { HasPLCCode = false, IsUnlocked = false, PLCSupport = false };
            // E-drives, and builds without PLC support, get all-false flags without any message
            // being sent.
            if (driveType == DriveTypeEnum.Edrive || !App.Features.Supports_PLC) return returnStatus;
            int count = 0;
            bool exit = false;
            do
            {
                var erase = _builder.ReadPLCRoutine_P_drive(address, 0, OptiBusMessage.GenerateBlankMsg(32));
                var response = await App.CommsConnection.SendAndReceiveMessage(erase);

                // A response of neither type, null included, leaves exit false and triggers
                // another try. After three such tries all flags stay false.
                switch (response)
                {
                    case OptibusReadPLCRoutineMessageReply r:
                        {
                            returnStatus.HasPLCCode = true;
                            returnStatus.IsUnlocked = true;
                            returnStatus.PLCSupport = true;
                            exit = true;
                            break;
                        }
                    case OptiBusErrorMessageReply e:
                        {
                            switch (e.ErrorCode)
                            {
                                // Error 0x14 maps to a supported, unlocked drive with no program.
                                case 0x14:
                                    {
                                        returnStatus.HasPLCCode = false;
                                        returnStatus.IsUnlocked = true;
                                        returnStatus.PLCSupport = true;
                                        exit = true;
                                        break;
                                    }
                                // Error 0x15 maps to a program that is present but locked.
                                case 0x15:
                                    {
                                        returnStatus.HasPLCCode = true;
                                        returnStatus.IsUnlocked = false;
                                        returnStatus.PLCSupport = true;
                                        exit = true;
                                        break;
                                    }
                                // Any other error code clears all three flags and ends the
                                // retries.
                                default:
                                    {
                                        returnStatus.HasPLCCode = false;
                                        returnStatus.IsUnlocked = false;
                                        returnStatus.PLCSupport = false;
                                        exit = true;
                                        break;
                                    }
                            }
                            break;
                        }                    
                }    
                count++;
            }
            while (count < 3 && exit == false);
            return returnStatus;            
        }

        /// <summary>
        /// Both overloads return the uncompressed layout built by SavePLC.
        /// </summary>
        internal byte[] GetdataBytesForFile(string driveType, List<byte> bytesFromMsg, int firmwareVersion, int license = 0)
        {
            return SavePLC(driveType, bytesFromMsg, firmwareVersion, license);
        }

        internal byte[] GetdataBytesForFile(DriveDetails drive, List<byte> bytesFromMsg, int license = 0)
        {
            return SavePLC(drive.DriveTypeName, bytesFromMsg, (int)(drive.DriveFirmwareVersion * 100), license);
        }       

        /// <summary>
        /// The serial, lock flag 0 and date string are fixed, so saved files differ only in
        /// program, drive type, firmware, license and the random key bytes.
        /// </summary>
        private byte[] SavePLC(string dType, List<byte> bytesFromMsg, int firmWareVersion, int license = 0)
        {
            //	First, extract the program from PLCInfo and encrypt it. saved in plcEncryptionResult; [0-2047]	
            //	The expire date is saved in plcEncryptionResult[2126] - plcEncryptionResult[2135]
            //	The invalid license flag is saved in plcEncryptionResult[2136]
            EncryptionPlcProgram(bytesFromMsg.ToArray(), "00000000000", dType, firmWareVersion, 0, "00/00/0000", license, out byte[] plcEncryptionResult);

            return plcEncryptionResult;
        }

        /// <summary>
        /// Decodes the layout and also prepares the program as 128 packets for write messages, with
        /// a checksum placed in the last one. It relies on DecriptionPlcProgram always returning a
        /// 2048-byte program.
        /// </summary>
        internal PLCDetails GetPLCDetailsFromBytes(byte[] decompressedBytes)
        {
            string serialNumber;            
            string driveType;            
            byte[] plcDecryptionResult;            
            int firmwareVersion;            
            int lockFlag;        
            string expireDate;       
            int invalidLicense;

            DecriptionPlcProgram(decompressedBytes, out serialNumber, out driveType, out plcDecryptionResult, out firmwareVersion, out lockFlag, out expireDate, out invalidLicense);

            var fileDetails = new PLCDetails
            {
                SerialNumber = serialNumber,
                DriveType = driveType,
                PLCProgramBytes = plcDecryptionResult,
                FirmWare = firmwareVersion,
                LockFlag = lockFlag,
                ExpireDate = expireDate,
                InvalidLicense = invalidLicense
            };

            // Bytes 2040 and 2041 become the lock word, 0x0001 when the decoded lock flag is 1 and
            // 0x0000 otherwise, whatever the program held there. PLCProgramBytes is this same
            // array, so the details object sees the change too.
            int lockAdd = 2040;
            if (lockFlag == 1)
            {
                plcDecryptionResult[lockAdd++] = 0x00;
                plcDecryptionResult[lockAdd] = 0x01;
            }
            else
            {
                plcDecryptionResult[lockAdd++] = 0x00;
                plcDecryptionResult[lockAdd] = 0x00;
            }

            // The program is read as 1024 big-endian 16-bit words; for example, bytes 0x12 then
            // 0x34 give 0x1234.
            var dataBytesForMsg = new List<ushort>();
            for (int i = 0; i < plcDecryptionResult.Length; i += 2)
            {
                string pBHexString = plcDecryptionResult[i].ToString("X2");
                string pBHexString2 = plcDecryptionResult[i + 1].ToString("X2");
                ushort dataInt = (ushort)(int.Parse(pBHexString + pBHexString2, System.Globalization.NumberStyles.HexNumber));
                dataBytesForMsg.Add(dataInt);
            }

            //DataBytes checking sum is the last VALUE item
            ushort sum = 0;
            // Every word except the last is summed with 16-bit wraparound, then the sum is
            // inverted; for example, words 0xFFFF and 0x0002 sum to 0x0001 and invert to 0xFFFE.
            for (int i = 0; i < dataBytesForMsg.Count - 1; i++)
            {
                sum += dataBytesForMsg[i];
            }
            sum = (ushort)(~sum);
            byte[] plcChecksumHighLowBytes = _parameterHelper.IntToDataArray(sum);                      

            // Each 16 program bytes form one packet: every byte is converted by GetAsciiBytes and
            // the results are joined. 2048 bytes give exactly 128 packets, and counter restarts
            // the group after the sixteenth byte.
            int counter = 0;
            List<byte[]> bytesValueDomain = new List<byte[]>();
            List<byte[]> bytesValueCollectionDomain = new List<byte[]>();

            //Build each msg data
            foreach (byte b in plcDecryptionResult)
            {
                if (counter == 0) { bytesValueDomain = new List<byte[]>(); }

                // The reply object is built only to reach its GetAsciiBytes method for this byte.
                bytesValueDomain.Add(_builder.ERROR_Reply(0x00, 0x00).GetAsciiBytes(b));
                if (counter == 15)
                {
                    counter = 0;
                    byte[] packetBytes = _parameterHelper.CombineByteArray(bytesValueDomain.ToArray());
                    bytesValueCollectionDomain.Add(packetBytes);
                }
                else
                {
                    counter++;
                }
            }
            // The last packet, index 127, loses the four bytes starting at position 28 and gets
            // the checksum bytes appended.
            var lastItem = bytesValueCollectionDomain[127].ToList();
            lastItem.RemoveRange(28, 4);
            lastItem.AddRange(plcChecksumHighLowBytes);
            bytesValueCollectionDomain[127] = lastItem.ToArray();
            fileDetails.OptibusMessageBytes = bytesValueCollectionDomain;            
            return fileDetails;
        }

        /// <summary>
        /// Reverses EncryptionPlcProgram by subtracting the two key bytes and the byte's absolute
        /// position from every stored byte, wrapped to a byte. The layout is: 0–2047 program,
        /// 2048–2058 serial, 2059–2122 a 64-byte key block, 2123–2124 firmware high and low bytes,
        /// 2125 lock flag, then optional date, license flag and drive type.
        /// </summary>
        internal void DecriptionPlcProgram(byte[] plcProgram, out string serialNumber, out string driveType, out byte[] plcDecryptionResult, out int firmwareVersion, out int lockFlag, out string expireDate, out int invalidLicense)
        {	
            serialNumber = "";	        
            driveType = null;	        
            lockFlag = 0;	        
            expireDate = "";	        
            invalidLicense = 0;	
            	
            plcDecryptionResult = new byte[2048];// program length	        
            byte[] secretPrefix = new byte[64];	         
            for (int i = 0; i < 64; i++)
            {
                // The two key bytes are at offsets 9 and 50 of the 64-byte block stored at 2059.
                secretPrefix[i] = plcProgram[2059 + i];
            }             
            byte plcPrefixHigh = secretPrefix[9];
            byte plcPrefixLow = secretPrefix[50]; 
        	
            for (int i = 0; i < 2048; i++)
            {	            
                // For example, with keys 0x10 and 0x20, a stored 0x35 at position 1 decodes to
                // 0x35 - 0x10 - 0x20 - 1 = 0x04. Larger positions wrap around through the byte
                // cast.
                plcDecryptionResult[i] = (byte)(plcProgram[i] - plcPrefixHigh - plcPrefixLow - i);
            }
			
            //	Read the serial number	            
            for (int i = 0; i < 11; i++)
            {
                // The serial is always read as 11 characters, the length of the all-zero serial
                // that SavePLC writes.
                serialNumber = serialNumber + Convert.ToChar((byte)(plcProgram[2048 + i] - plcPrefixHigh - plcPrefixLow - i - 2048)).ToString();
            }	          
   
            //	Read the firmware version	            
            firmwareVersion = (byte)(plcProgram[2123] - plcPrefixHigh - plcPrefixLow - 2123) * 256 + (byte)(plcProgram[2124] - plcPrefixHigh - plcPrefixLow - 2124);

            //	Read the lock flag
            lockFlag = (byte)(plcProgram[2125] - plcPrefixHigh - plcPrefixLow - 2125);

            // Total length picks the format. Exactly 2126 means no date, license flag or drive
            // type. 2127 to 2136 means only a drive type name from 2126. 2137 or more means a
            // 10-character date, the license flag at 2136 and a drive type name from 2137.
            if (plcProgram.Length == 2126) // without expire date
            {
                driveType = null;
                expireDate = null;
                invalidLicense = 0;
            }
            else if (plcProgram.Length < 2137)  // with dateCode and without invalid license flag
            {
                //	Read Drive Type name
                for (int i = 0; i < plcProgram.Length - 2126; i++)
                {
                    driveType += Convert.ToChar((byte)(plcProgram[2126 + i] - plcPrefixHigh - plcPrefixLow - i - 2126)).ToString();
                }
            } else
            {
                //Read Programming expire time	                
                for (int i = 0; i < 10; i++)
                {
                    expireDate = expireDate + Convert.ToChar((byte)(plcProgram[2126 + i] - plcPrefixHigh - plcPrefixLow - i - 2126)).ToString();
                }  
	                
                //Read force flag	               
                invalidLicense = (byte)(plcProgram[2136] - plcPrefixHigh - plcPrefixLow - 2136);

                //	Read Drive Type name 	                
                for (int i = 0; i < plcProgram.Length - 2137; i++)
                {
                    driveType = driveType + Convert.ToChar((byte)(plcProgram[2137 + i] - plcPrefixHigh - plcPrefixLow - i - 2137)).ToString();
                }
            }            

        }

        /// <summary>
        /// Builds the layout that DecriptionPlcProgram reads, with fresh random key bytes on each
        /// call, so saving the same program twice gives different bytes. The result is 2137 bytes
        /// plus the drive type length, so the date and license slots are always present.
        /// </summary>
        internal void EncryptionPlcProgram(byte[] plcProgram, string serialNumber, string driveType, int firmware, int lockFlag, string expireDate, int invalidLicenseFlag, out byte[] plcEncryptionResult)
        {
            //	The Drive Type Name is stored from plcEncryptionResult[2137]

            if (plcProgram.Length != 2048)
            {
                // Array.Resize pads a shorter program with zeros and cuts a longer one to 2048
                // bytes.
                Array.Resize(ref plcProgram, 2048);
            }
            int plcEncryptionLength = 2137;
            if (driveType != null)
            {
                plcEncryptionLength += driveType.Length;
            }
            plcEncryptionResult = new byte[plcEncryptionLength]; //Add extra data, such as Driver type name
            byte tt = 6;	            
            byte[] secretPrefix = new byte[64];            
            Random ra = new Random();
            // The key bytes are taken from this random block only after the mixing below. The
            // whole block is stored at 2059, so the decoder recovers the same keys.
            ra.NextBytes(secretPrefix);           

            // tty and ttyy are low nibbles, 0 to 15, so the two mixed bytes lie at 32–47 and
            // 32–62, both inside the 64-byte block.
            byte tty = (byte)((secretPrefix[7]) & 0x0f);
            byte ttyy = (byte)((secretPrefix[16 + tty]) & 0x0f);

            // Where mask byte 63 has a bit set, the first target takes that bit from byte 6. Where
            // the mask bit is clear, the second target takes it from byte 6.
            secretPrefix[32 + ttyy] = (byte)((secretPrefix[32 + ttyy] & (byte)(~secretPrefix[63])) | (secretPrefix[tt] & secretPrefix[63]));
            secretPrefix[32 + 2 * ttyy] = (byte)((secretPrefix[32 + 2 * ttyy] & secretPrefix[63]) | (secretPrefix[tt] & (byte)(~secretPrefix[63])));

            byte plcPrefixHigh = secretPrefix[9];
            byte plcPrefixLow = secretPrefix[50];

            for (int i = 0; i < 2048; i++)
            {
                plcEncryptionResult[i] = (byte)(plcProgram[i] + plcPrefixHigh + plcPrefixLow + i); //Store the encryt plcprograms, for saving to file
            }

            //Store serial number
            for (int i = 0; i < serialNumber.Length; i++)
            {
                // Each serial character is stored as its code plus both keys and its position; the
                // decoder reads back 11 of them.
                plcEncryptionResult[2048 + i] = (byte)(serialNumber[i] + plcPrefixHigh + plcPrefixLow + i + 2048); //Change each char to bytes and store in the plcEncryptionResult;
            }
            for (int i = 0; i < 64; i++)
            {
                plcEncryptionResult[i + 2059] = secretPrefix[i];
            }
            // Firmware is split into high and low bytes; for example, 300 becomes 1 and 44, which
            // the decoder rebuilds as 1 * 256 + 44.
            plcEncryptionResult[2123] = (byte)((firmware >> 8) + (int)plcPrefixHigh + plcPrefixLow + 2123);
            plcEncryptionResult[2124] = (byte)((firmware & 0x00ff) + (int)plcPrefixHigh + plcPrefixLow + 2124);
            plcEncryptionResult[2125] = (byte)(lockFlag + (int)plcPrefixHigh + plcPrefixLow + 2125);
            // A non-null date needs at least 10 characters. A null date leaves 2126–2135 as zero
            // bytes.
            if (expireDate != null)
            {
                for (int i = 0; i < 10; i++)
                {
                    plcEncryptionResult[i + 2126] = (byte)(expireDate[i] + (int)plcPrefixHigh + plcPrefixLow + i + 2126);
                }
            }            
            plcEncryptionResult[2136] = (byte)(invalidLicenseFlag + plcPrefixHigh + plcPrefixLow + 2136);
            
            // Without a drive type the layout ends at the license flag, 2137 bytes long, which the
            // decoder reads as a date and a license flag with a null drive type.
            if (driveType == null) return;

            for (int i = 0; i < driveType.Length; i++)
            {
                plcEncryptionResult[i + 2137] = (byte)(driveType[i] + plcPrefixHigh + plcPrefixLow + i + 2137); 
            }
        }
    }
}
