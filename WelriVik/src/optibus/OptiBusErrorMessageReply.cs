using System.Collections.Generic;

using WelriVik.Globalisation;

namespace WelriVik.optibus
{
    /// <summary>
    /// An error reply is 14 bytes: a two-character error code followed by four characters of extra
    /// information.
    /// </summary>
    public class OptiBusErrorMessageReply : OptiBusMessageReply
    {
        public OptiBusErrorMessageReply(List<byte> message) : base(message)
        {
        }

        protected override void CheckLength()
        {
            if (Message.Count != 14)
            {
                throw new BadOptiBusMessageException();
            }
        }

        public int ErrorCode
        {
            get { return AsciiBytesToInt(new[] {Message[5], Message[6]}, 16); }
        }

        public int ExtraInfo
        {
            // This value is read but is not used by ErrorMessage.
            get { return AsciiBytesToInt(new[] {Message[7], Message[8], Message[9], Message[10]}, 16); }
        }

        /// <summary>
        /// this function get error information from the resource file
        /// expected format
        /// key = OptibusError_ + {int md.getErrorCode} in Hex format
        /// value = error description
        /// example: key = OptibusError_0x17 and value == "Cannot access power parameters"
        /// 
        /// if key is missing from resource file, then no error message is shown.
        /// If a message is reported when none is expected, then add the key-value as described above
        /// </summary>
        /// <returns></returns>
        public string ErrorMessage
        {
            get
            {
                // Codes without a case return an empty string, and callers then show no message.
                switch (ErrorCode)
                {
                    // This text is fixed and not localised, unlike the other codes.
                    case 0x00:
                        return "Could not communicate";
                    case 0x01:
                        return Resource.OptibusError_0x01;// "No Sync";
                    case 0x02:
                        return Resource.OptibusError_0x02;// "No connection to drive";
                    case 0x03:
                        return Resource.OptibusError_0x03;// "Unknown drive type";
                    case 0x04:
                        return Resource.OptibusError_0x04;// "Drive firmware version incompatible";
                    case 0x05:
                        return Resource.OptibusError_0x05;// "Command not found";
                    case 0x06:
                        return Resource.OptibusError_0x06;// "Input had more than max data";
                    case 0x07:
                        return Resource.OptibusError_0x07;// "Not enough parameters";
                    case 0x08:
                        return Resource.OptibusError_0x08;// "Data out of range";
                    case 0x09:
                        return Resource.OptibusError_0x09;// "Too much data";
                    case 0x0A:
                        return Resource.OptibusError_0x0A;// "Communications lost during write parameter";
                    case 0x0B:
                        return Resource.OptibusError_0x0B;// "No Interrupt";
                    case 0x0C:
                        return Resource.OptibusError_0x0C;// "Error during programming";
                    case 0x0D:
                        return Resource.OptibusError_0x0D;// "Invalid DFB";
                    case 0x0E:
                        return Resource.OptibusError_0x0E;// "File not found";
                    case 0x0F:
                        return Resource.OptibusError_0x0F;// "Communications lost during file trans.";
                    case 0x10:
                        return Resource.OptibusError_0x10;// "Invalid state machine";
                    case 0x11:
                        return Resource.OptibusError_0x11;// "Invalid file type";
                    case 0x12:
                        return Resource.OptibusError_0x12;// "Invalid file checksum";
                    case 0x13:
                        return Resource.OptibusError_0x13;// "Invalid file contents";
                    case 0x14:
                        return Resource.OptibusError_0x14;// "Invalid password";
                    case 0x15:
                        return Resource.OptibusError_0x15;// "Password file not found";
                    case 0x16:
                        return Resource.OptibusError_0x16;// "File data error";
                    case 0x17:
                        return Resource.OptibusError_0x17;// "Cannot access power parameters";
                    case 0x18:
                        return Resource.OptibusError_0x18;// "Exceed maximum size";
                    case 0x19:
                        return Resource.OptibusError_0x19;// "Motor module counter error";
                    case 0x1A:
                        return Resource.OptibusError_0x1A;// "Device internal error";
                    case 0x1B:
                        // This resource has the same text as 0x17.
                        return Resource.OptibusError_0x1B;// "Cannot access power parameters"; reused value
                    // The codes from 0xF8 up, except 0xFC and 0xFF, insert the branding short name
                    // into a format placeholder. Their resource strings must contain a {0}
                    // placeholder, or the name is dropped.
                    case 0xF8:
                        return string.Format(Resource.OptibusError_0xF8,BrandingStrings.OptistickSmartName_short);// "Feature not supported by drive";
                    case 0xF9:
                        return string.Format(Resource.OptibusError_0xF9,BrandingStrings.OptistickSmartName_short);// "Function not enabled";
                    case 0xFA:
                        return string.Format(Resource.OptibusError_0xFA, BrandingStrings.OptistickSmartName_short);// "Not Permitted in Drive Run Mode";
                    case 0xFB:
                        return string.Format(Resource.OptibusError_0xFB, BrandingStrings.OptistickSmartName_short);// "Not Permitted in Drive Program Mode";
                    // This resource is used without formatting, so it must not contain a
                    // placeholder.
                    case 0xFC:
                        // manual fix: 0xFC == bad value;  0xE0000A == byte 2, off 0x0000 / byte 1 line=0xA
                        return Resource.OptibusError_0xFC;// "Bad Parameter Value (Byte 2, Offset 0x0000)";
                    case 0xFD:
                        return string.Format(Resource.OptibusError_0xFD, BrandingStrings.OptistickSmartName_short);// "Not Permitted in Drive Enable Mode";
                    case 0xFE:
                        return string.Format(Resource.OptibusError_0xFE, BrandingStrings.OptistickSmartName_short);// "Command Not Permitted In This Mode";
                    // A parameter write error here does not stop the later parameters from being
                    // written.
                    case 0xFF:
                        // manual fix:0xFF，0xff为写P参数表中有参数写入错误，且不会影响下面的参数写入
                        //Local index202: integer bad Value: = #01000083 (Offset: $0000)
                        // FOR 2745 DDF FILE : return "Bad Parameter Value (Offset 0x0048)";
                        return Resource.OptibusError_0xFF;
                    default:
                        return "";
                }
            }
        }
    }
}
