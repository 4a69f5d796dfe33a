/*
 * Decodes a configuration NDEF payload into firmware version fields, control flags and a stick
 * name, and can encode those fields back into a fixed 30-byte payload stored in rawData. The
 * constructor parses, then PopulateDetails builds Detail from the name and version. Any exception
 * while parsing marks the record invalid and shows the default name. The CopyStickName setter
 * reruns PopulateDetails, so Detail follows every name change.
 */
using WelriVik.Globalisation;
using WelriVik.Parameter;
using WelriVik.Screens;
using System;
using System.Collections.Generic;
using System.Text;

namespace WelriVik.Ndef
{
    public class Ndef_ConfigDetails : NdefDetails
    {
        public const string nDefTypeName = "drive-support-studio.com:DSStk_Cfg";

        public Ndef_ConfigDetails(byte[] data, int DataSize)
        {
            nDefEnumerateType = nDefTypeEnum.Configuration;
            IconSource_1 = "Composite_Setting.png";
            IconSource_3 = "Composite_Stick.png";

            Title = "OptiStick Config";
            NdefTypeInfo = nDefTypeName;
            try
            {
                WriteRequired = false;
                int Index = 0;
                VersionSupported = data[Index];
                ++Index;
                VersionStored = data[Index];
                ++Index;
                // Only stored versions 1 and 2 are parsed; for any other version the name stays
                // null, PopulateDetails throws on its Length, and the catch marks the record
                // invalid.
                switch (VersionStored)
                {
                    case 1:
                    case 2:
                        {
                            // Values are read low byte first, so bytes 0x03 0x00 give 3; 0xFFFF is
                            // treated as unset and shown as 0.
                            Fw_VersionMajor = (UInt16)(data[Index + 1] << 8 | data[Index ]);
                            if (Fw_VersionMajor == 0xFFFF)
                            {
                                Fw_VersionMajor = 0;
                            }
                            Index += 2;
                            Fw_VersionMinor = (UInt16)(data[Index + 1] << 8 | data[Index]);
                            if (Fw_VersionMinor == 0xFFFF)
                            {
                                Fw_VersionMinor = 0;
                            }
                            Index += 2;
                            Fw_VersionSVN = (UInt16)(data[Index + 1] << 8 | data[Index]);
                            if (Fw_VersionSVN == 0xFFFF)
                            {
                                Fw_VersionSVN = 0;
                            }
                            Index += 2;
                            ControlStatusFlags = (Int16)(data[Index+1] << 8 | data[Index]);
                            Index += 2;
                            // Index is 10 here, so the name is everything from offset 10 up to
                            // DataSize, and any zero padding inside it is removed.
                            CopyStickName = Encoding.UTF8.GetString(data, Index, DataSize - Index);
                            CopyStickName = CopyStickName.Replace("\0", string.Empty);
                        }
                        break;
                }
                PopulateDetails();
                isValid = true;
            }
            catch
            {
                // Reached on any exception, such as a buffer shorter than the fields read; the
                // versions are zeroed, so Encode returns false for this record.
                isValid = false;
                VersionSupported = 0;
                VersionStored = 0;
                Detail = Resource.OptiStickSmart_DefaultName;
            }
        }

        public bool Encode()
        {
            // Only a record whose supported version is 2 is encoded; otherwise rawData is left as
            // it was and false is returned.
            if ( VersionSupported == 2)
            {
                // Layout is two version bytes, four two-byte fields at offsets 2 to 9, then the
                // UTF-8 name from offset 10; 20 bytes remain for the name, and unused bytes stay
                // zero, which the decoder strips.
                byte[] encodedData = new byte[30];
                int Index = 0;

                // First lets populate the buffer with the ddata
                encodedData[Index] = 0;
                ++Index;
                encodedData[Index] = 2;
                ++Index;
                BitConverter.GetBytes(Fw_VersionMajor).CopyTo(encodedData, Index);
                Index += 2;
                BitConverter.GetBytes(Fw_VersionMinor).CopyTo(encodedData, Index);
                Index += 2;
                BitConverter.GetBytes(Fw_VersionSVN).CopyTo(encodedData, Index);
                Index += 2;
                BitConverter.GetBytes(ControlStatusFlags).CopyTo(encodedData, Index);
                Index += 2;

                var validNameToCopy = Encoding.UTF8.GetBytes(CopyStickName);
                validNameToCopy.CopyTo(encodedData, Index);
                rawData = encodedData;
                return true;
            }
            return false;
        }

        private string _CopyStickName;
        public string CopyStickName
        {
            get { return _CopyStickName; }
            set
            {
                _CopyStickName = value;
                
                PopulateDetails();
            }
        }
        public byte VersionSupported { get; set; }
        public byte VersionStored { get; set; }
        public UInt16 Fw_VersionMajor { get; set; }

        public UInt16 Fw_VersionMinor { get; set; }

        public UInt16 Fw_VersionSVN { get; set; }

        public Int16 ControlStatusFlags { get; set; }


        private void PopulateDetails()
        {
            // An empty name is replaced by the default, and assigning CopyStickName reenters this
            // method once more with that name.
            if (CopyStickName.Length == 0 || CopyStickName == "\0")
            {
                CopyStickName = Resource.OptiStickSmart_DefaultName;
            }
            Detail = CopyStickName ?? "";
            // The version is appended only when some part is non-zero, giving for example 'Name
            // 1.4.120'.
            if (Fw_VersionMajor!= 0 || Fw_VersionMinor != 0 || Fw_VersionSVN != 0)
            {
                Detail += $" {Fw_VersionMajor}.{Fw_VersionMinor}.{Fw_VersionSVN}";
            }
        }

    }
}
