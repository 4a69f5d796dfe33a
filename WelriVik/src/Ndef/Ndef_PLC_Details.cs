/*
 * Reads a PLC payload laid out as a supported-version byte, a stored-version byte, a status byte,
 * a two-byte little-endian length and then that many PLC bytes. The constructor parses the payload
 * and sets the display title and detail from the status byte, while Encode writes the same layout
 * back into rawData. Any read failure, such as an array too short for its stated length, is caught
 * and sets isValid false with a length of zero.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace WelriVik.Ndef
    {
    /// <summary>
    /// Handles PLC sync nDef data for dSES
    /// </summary>
    public class Ndef_PLC_Details : NdefDetails
        {
        public const string nDefTypeName = "drive-support-studio.com:DSStk_PLC";

        public Ndef_PLC_Details(byte[] data, int DataSize)
            {
            nDefEnumerateType = Screens.nDefTypeEnum.PLC_drive;
            IconSource_1 = "Composite_PLC.png";
            IconSource_3 = "Composite_GenDrive.png";
            NdefTypeInfo = nDefTypeName;

            try
                {
                int i = 0;

                //  Version supported and stored
                VersionSupported = data[i]; i += 1;
                VersionStored = data[i]; i += 1;

                //  This bit mapped item indicates what types of data are stored inside the nDef
                //      4 - Type P
                //      8 - Type V
                //      12 - Type PV
                DataStatus = data[i]; i += 1;

                // The low byte comes first, so bytes 0x10, 0x02 give a length of 0x0210, or 528.
                PLC_DataLen = (short)((data[i + 1] << 8) | data[i]); i += 2;
                // With status 0, PLC_Data stays null, so Encode leaves the data region as zero
                // bytes.
                if (DataStatus != 0)
                    {
                    PLC_Data = new byte[PLC_DataLen];
                    // The copy starts at offset 5 and throws if fewer than PLC_DataLen bytes
                    // follow, which the catch turns into an invalid result.
                    if (PLC_DataLen != 0)
                        {
                        //  Copy full PLC data
                        Array.Copy(data, i, PLC_Data, 0, PLC_DataLen);
                        }
                    }
                isValid = true;
                }
            catch (Exception)
                {
                isValid = false;
                PLC_DataLen = 0;
                }

            // This runs even after a failed parse, and status values other than 0, 4, 8 or 12
            // leave Title and Detail unset here.
            switch (DataStatus)
                {
                case 4:
                    Title = string.Format(Globalisation.Resource.OptiStick_FileType_PLC_P, Globalisation.BrandingStrings.P_DriveName);
                    Detail = "Data";
                    break;
                case 8:
                    Title = string.Format(Globalisation.Resource.OptiStick_FileType_PLC_V, Globalisation.BrandingStrings.Eco_DriveName);
                    Detail = "Data";
                    break;
                case 12:
                    Title = string.Format(Globalisation.Resource.OptiStick_FileType_PLC_PV, Globalisation.BrandingStrings.GenericPLC_DriveName);
                    Detail = "Data";
                    break;
                case 0:
                    Title = string.Format(Globalisation.Resource.OptiStick_FileType_PLC_PV, Globalisation.BrandingStrings.GenericPLC_DriveName);
                    Detail = "No Data";
                    break;
                }
            }

        public bool Encode()
            {
            //  Pack the data up ready to send to the OptiStick
            int i = 0;

            // Five header bytes come before the data, so a length of 3 gives an 8-byte array.
            byte[] data = new byte[5 + PLC_DataLen];

            //  Add the version supported
            data[i] = VersionSupported; i += 1;

            //  Add the version stored
            data[i] = VersionStored; i += 1;

            //  Add the Data Status
            data[i] = DataStatus; i += 1; 

            //  Add the plc_DataLen            
            BitConverter.GetBytes((short)PLC_DataLen).CopyTo(data, i);
            // BitConverter uses the machine's byte order, and only on little-endian hosts does
            // this match what the constructor reads.
            i += 2;

            //  Add the PLC data
            PLC_Data?.CopyTo(data, i);
            i += PLC_DataLen;

            rawData = data;

            return true;
            }

        public byte VersionSupported { get; set; }
        public byte VersionStored { get; set; }
        public byte[] PLC_Data { get; set; }
        public byte DataStatus { get; set; }
        public int PLC_DataLen { get; set; }
        }
    }
