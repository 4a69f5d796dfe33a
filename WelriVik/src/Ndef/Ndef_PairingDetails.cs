/*
 * Parses and rebuilds the pairing PIN record. The constructor reads a supported-version byte and a
 * stored-version byte. For stored version 1 it also reads the PIN text from the rest of the
 * payload. Encode writes the same layout back only when the supported version is 1. PairingPin's
 * setter refreshes Detail through PopulateDetails, so the shown text follows every PIN change.
 */
using WelriVik.Globalisation;
using WelriVik.Screens;
using System;
using System.Text;

namespace WelriVik.Ndef
{
    public class Ndef_PairingDetails : NdefDetails
    {
        public const string nDefTypeName = "drive-support-studio.com:DSStk_PIN";

        public Ndef_PairingDetails(byte[] data, int DataSize)
        {
            nDefEnumerateType = nDefTypeEnum.Pairing;
            IconSource_1 = "Composite_Setting.png";
            IconSource_3 = "Composite_Stick.png";

            Title = "OptiStick Pairing";
            NdefTypeInfo = nDefTypeName;
            // The following inputs throw here and land in the catch: null data, a payload under
            // two bytes, or, with stored version 1, a DataSize outside the array. The catch marks
            // the record invalid and leaves PairingPin unset.
            try
            {
                WriteRequired = false;
                int Index = 0;
                VersionSupported = data[Index];
                ++Index;
                VersionStored = data[Index];
                ++Index;
                // Only version 1 holds a PIN; any other version gets the default PIN through
                // PopulateDetails.
                if (VersionStored == 1)
                {
                    PairingPin = Encoding.UTF8.GetString(data, Index, DataSize - Index);
                    // Strips the zero padding; for example, the bytes of "1234" followed by two
                    // zeros give "1234".
                    PairingPin = PairingPin.Replace("\0", string.Empty);
                }
                PopulateDetails();
                isValid = true;
            }
            catch
            {
                isValid = false;
                VersionSupported = 0;
                VersionStored = 0;
                Detail = Resource.OptiStickSmart_DefaultName;
            }
        }

        public bool Encode()
        {
            if (VersionSupported == 1)
            {
                // The fixed 8 byte buffer leaves 6 bytes for the PIN; a longer PIN throws.
                byte[] encodedData = new byte[8];
                int Index = 0;

                // First lets populate the buffer with the ddata
                encodedData[Index] = VersionSupported;
                ++Index;
                // The stored-version byte is always written as 1, and bytes after the PIN stay 0.
                // So "1234" encodes as 1, 1, the four PIN bytes, then 0, 0.
                encodedData[Index] = 1;
                ++Index;

                var validNameToCopy = Encoding.UTF8.GetBytes(PairingPin);
                validNameToCopy.CopyTo(encodedData, Index);
                rawData = encodedData;
                return true;
            }
            return false;
        }


        private string _PairingPin;
        public string PairingPin
        {
            get { return _PairingPin; }
            private set
            {
                _PairingPin = value;

                PopulateDetails();
            }
        }
        public byte VersionSupported { get; set; }
        public byte VersionStored { get; set; }


        private void PopulateDetails()
        {
            // An empty PIN is shown as "000000".
            if (string.IsNullOrEmpty(PairingPin) || PairingPin == "\0")
            {
                // Setting the PIN through the setter calls PopulateDetails again, which returns at
                // once because the PIN is no longer empty.
                PairingPin = ("000000");
            }
            Detail = PairingPin ?? "";
        }
    }
}
