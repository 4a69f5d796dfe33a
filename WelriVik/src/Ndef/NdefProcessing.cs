/*
 * Turns NDEF records into typed detail objects and back again. DecodeNdef compares the record type
 * string with each detail class's nDefTypeName constant, builds that class from the payload and
 * stores the payload as rawData. EncodeNdef works the other way. It picks a branch by the object's
 * runtime type and lets the object rebuild rawData through Encode. It then wraps the type name
 * bytes, rawData and an enum tag in an NdefWriteInfo.
 */
using WelriVik.Screens;
using System.Text;

namespace WelriVik.Ndef
{
    public class NdefProcessing
    {
        /// <summary>
        /// Picks the record class from the NDEF type string and keeps the raw bytes. An unknown
        /// type, or a null type, gives null.
        /// </summary>
        public NdefDetails DecodeNdef(string typeInfo, byte[] data, int DataSize)
        {
            // Stays null when no case matches, which is how an unknown or null type reaches the
            // caller.
            NdefDetails returnDetails = null;
            switch (typeInfo)
            {
                // Each case sets rawData after its constructor has run, so rawData holds the
                // caller's own array rather than a copy, and later changes to that array show
                // through rawData.
                case Ndef_ConfigDetails.nDefTypeName:
                    returnDetails = new Ndef_ConfigDetails(data, DataSize);
                    returnDetails.rawData = data;
                    break;
                case Ndef_Param_EdriveDetails.nDefTypeName:
                    returnDetails = new Ndef_Param_EdriveDetails(data, DataSize);
                    returnDetails.rawData = data;
                    break;
                case Ndef_Param_PdriveDetails.nDefTypeName:
                    returnDetails = new Ndef_Param_PdriveDetails(data, DataSize);
                    returnDetails.rawData = data;
                    break;
                case Ndef_Param_VdriveDetails.nDefTypeName:
                    returnDetails = new Ndef_Param_VdriveDetails(data, DataSize);
                    returnDetails.rawData = data;
                    break;
                case Ndef_PLC_Details.nDefTypeName:
                    returnDetails = new Ndef_PLC_Details(data, DataSize);
                    returnDetails.rawData = data;
                    break;
                case Ndef_PairingDetails.nDefTypeName:
                    returnDetails = new Ndef_PairingDetails(data, DataSize);
                    returnDetails.rawData = data;
                    break;
            }

            return returnDetails;
        }

        /// <summary>
        /// Pairing records and any unlisted type give null, so they are never written. Each Encode
        /// must run before rawData is read, and rawData stays unchanged when Encode returns false.
        /// </summary>
        public NdefWriteInfo EncodeNdef(NdefDetails ndefDetail)
        {
            // Stays null for a null argument, because type patterns never match null, and for any
            // type without a case below.
            NdefWriteInfo returnValue = null;
            switch (ndefDetail)
            {
                case Ndef_ConfigDetails configDetail:
                    // The bool that Encode returns is discarded, so each branch packs whatever
                    // rawData holds after the call.
                    configDetail.Encode();
                    returnValue = new NdefWriteInfo(
                        System.Text.Encoding.UTF8.GetBytes(Ndef_ConfigDetails.nDefTypeName),
                        configDetail.rawData, nDefTypeEnum.Configuration);
                    break;
                case Ndef_Param_EdriveDetails eDrive:
                    eDrive.Encode();
                    returnValue = new NdefWriteInfo(
                        System.Text.Encoding.UTF8.GetBytes(Ndef_Param_EdriveDetails.nDefTypeName),
                        eDrive.rawData, nDefTypeEnum.Param_Edrive);
                    break;
                case Ndef_Param_PdriveDetails pDrive:
                    pDrive.Encode();
                    returnValue = new NdefWriteInfo(
                        System.Text.Encoding.UTF8.GetBytes(Ndef_Param_PdriveDetails.nDefTypeName),
                        pDrive.rawData, nDefTypeEnum.Param_Pdrive);
                    break;
                case Ndef_Param_VdriveDetails vDrive:
                    vDrive.Encode();
                    returnValue = new NdefWriteInfo(
                        System.Text.Encoding.UTF8.GetBytes(Ndef_Param_VdriveDetails.nDefTypeName),
                        vDrive.rawData, nDefTypeEnum.Param_Vdrive);
                    break;
                case Ndef_PLC_Details plc:
                    plc.Encode();
                    returnValue = new NdefWriteInfo(
                        System.Text.Encoding.UTF8.GetBytes(Ndef_PLC_Details.nDefTypeName),
                        plc.rawData, nDefTypeEnum.PLC_drive);
                    break;
            }
            return returnValue;
        }

    }

    /// <summary>
    /// Holds the immutable result of EncodeNdef. The internal constructor means only this assembly
    /// can create one, but the arrays inside are shared references, not copies.
    /// </summary>
    public class NdefWriteInfo
    {
        internal NdefWriteInfo(byte[] mimeBytes, byte[] rawData, nDefTypeEnum nDefEnumerateType)
        {
            MimeBytes = mimeBytes;
            RawData = rawData;
            NDefEnumerateType = nDefEnumerateType;
        }

        public byte[] MimeBytes { get; }
        public byte[] RawData { get; }
        public nDefTypeEnum NDefEnumerateType { get; }
    }

}
