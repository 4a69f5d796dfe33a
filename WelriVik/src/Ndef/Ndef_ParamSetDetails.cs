using System;
using System.Collections.Generic;
using System.Text;

namespace WelriVik.Ndef
        {
    /// <summary>
    /// Handles parameter nDef data for dSES
    /// </summary>
    public class Ndef_ParamSetDetails : NdefDetails
        {
        /// <summary>
        /// Layout: version supported, version stored, status bits, three little-endian 16-bit
        /// lengths, then parameter, group 0 and user default sections in order. With lengths 100,
        /// 20 and 50, the sections start at 9, 109 and 129.
        /// </summary>
        public Ndef_ParamSetDetails(byte[] data, int DataSize)
            {
            try
                {
                int i = 0;

                //  Version supported and stored
                VersionSupported = data[i]; i += 1;
                VersionStored = data[i]; i += 1;

                // Only the version 2 layout is parsed; any other stored version leaves isValid
                // false.
                if (VersionStored == 2)
                    {
                    //  This bit mapped item indicates what types of data are stored inside the nDef
                    //      1   Parameter data
                    //      2   PLC group 0 data
                    //      16  User default parameter data
                    DataStatus = data[i]; i += 1;

                    //  Sizes
                    Parameter_DataLen = (short)((data[i + 1] << 8) | data[i]); i += 2;      //  sizeof drive parameter data
                    // Each length is read as a signed short, so values above 32767 turn negative;
                    // the array allocation then throws and the catch marks the data invalid.
                    GroupZero_DataLen = (short)((data[i + 1] << 8) | data[i]); i += 2;      //  sizeof PLC group 0 data
                    UserDefaultParam_DataLen = (short)((data[i + 1] << 8) | data[i]); i += 2;       //  sizeof user default parameter data

                    WriteRequired = false;  // flag new data that needs writing

                    //  Parameter data if any
                    if ((DataStatus & 1) != 0)
                        {
                        //  Copy full parameter data set
                        Parameter_Data = new byte[Parameter_DataLen];
                        Array.Copy(data, i, Parameter_Data, 0, Parameter_DataLen);
                        }
                    // The offset advances even when a section's bit is clear, so every length must
                    // be accurate.
                    i += Parameter_DataLen;

                    //  Group 0 data if any.
                    if ((DataStatus & 2) != 0)
                        {
                        GroupZero_Data = new byte[GroupZero_DataLen];
                        Array.Copy(data, i, GroupZero_Data, 0, GroupZero_DataLen);
                        WriteRequired = true;   // Group 0 parameters need checking
                        }
                    i += GroupZero_DataLen;

                    //  User default parameter data if any
                    if ((DataStatus & 16) != 0)
                        {
                        //  Copy full parameter data set
                        UserDefaultParam_Data = new byte[UserDefaultParam_DataLen];
                        Array.Copy(data, i, UserDefaultParam_Data, 0, UserDefaultParam_DataLen);
                        WriteRequired = true;   // User default parameters need checking
                        }
                    i += UserDefaultParam_DataLen;

                    isValid = true;
                    }
                else
                    {
                    isValid = false;
                    }
                }
            catch
                {
                // Short data lands here; DataStatus and any section already copied keep what was
                // read before the failure.
                isValid = false;
                Parameter_DataLen = 0;
                GroupZero_DataLen = 0;
                UserDefaultParam_DataLen = 0;
                }

            // Detail follows DataStatus alone, so it can read "Data" when parsing failed.
            if (DataStatus == 0)
                Detail = "No Data";
            else
                Detail = "Data";
            }

        public bool Encode()
            {
            //  Pack the data up ready to send to the OptiStick
            byte[] data;
            int i = 0;

            //  Set up the data status and the file type and version
            DataStatus = 0;
            // Status is rebuilt from the arrays present; the group 0 bit is never set when
            // encoding.
            if (Parameter_Data != null)         // See if there is some parameter data
                DataStatus |= 1;                //  Set b0 of data status
            if (UserDefaultParam_Data != null)  // See if there is some user default parameter data
                DataStatus |= 16;               //  Set b4 of data status

                //  Format the nDef data into a byte block with headers and format all inside
            if (VersionSupported == 2)
                {
                //  Create the data array
                data = new byte[9 + Parameter_DataLen + GroupZero_DataLen + UserDefaultParam_DataLen];

                //  Add the version supported
                data[i] = VersionSupported; i++;

                //  Add the version stored
                data[i] = VersionStored;  i++;

                //  Add the Data Status
                data[i] = (byte)(DataStatus & (1 + 16)); i ++;       // Only valid for parameters and user default parameters

                //  Add the parameter_DataLen
                BitConverter.GetBytes((short)Parameter_DataLen).CopyTo(data, i);
                i += 2;

                //  Add the group_DataLen
                BitConverter.GetBytes((short)GroupZero_DataLen).CopyTo(data, i);
                i += 2;

                //  Add the userDef_DataLen
                BitConverter.GetBytes((short)UserDefaultParam_DataLen).CopyTo(data, i);
                i += 2;

                //  Add the parameter data
                Parameter_Data?.CopyTo(data, i);
                // After the parameter data, group 0 space is kept but left zeroed, so user
                // defaults sit at the offset they were read from.
                i += Parameter_DataLen;

                //  Add the group0 data if any - group 0 parameters are never written back - just ignored for read only
                i += GroupZero_DataLen;

                //  Add the userDef data
                UserDefaultParam_Data?.CopyTo(data, i);

                // rawData is only replaced on success; a false return leaves it unchanged.
                rawData = data;
                return true;
                }
            else
                {
                return false;
                }
            }

        public byte VersionSupported { get; set; }
        public byte VersionStored { get; set; }

        public byte[] Parameter_Data { get; set; }
        public byte DataStatus { get; set; }
        public int Parameter_DataLen { get; set; }

        public byte[] GroupZero_Data { get; set; }
        public int GroupZero_DataLen { get; set; }
        public byte[] UserDefaultParam_Data { get; set; }
        public int UserDefaultParam_DataLen { get; set; }
        }
    }
