/*
 * Parses a 12-byte drive status reply and turns the two-byte state code at offsets 5–6 into a
 * localised status label and a display colour; the trip code sits at offsets 7–8. The state is
 * matched against exact values only. A code that combines flags outside the listed cases therefore
 * gets an empty label and the default text colour. getDriveStateString and getDriveStateColor each
 * decode the state afresh from the message rather than sharing a stored value.
 */
using System.Collections.Generic;
using Xamarin.Forms;

namespace WelriVik.optibus
{
    public class OptiBusStatusMessageReply : OptiBusMessageReply
    {



        static readonly int MESSAGE_SIZE = 12;

        public OptiBusStatusMessageReply(List<byte> message) : base(message)
        {
        }

        protected override void CheckLength()
        {
            if (Message.Count != MESSAGE_SIZE) throw new BadOptiBusMessageException();
        }

        public int getDriveStateInt() => AsciiBytesToInt(new byte[] { Message[5], Message[6] }, 16);

        public string getDriveStateString()
        {
            byte[] data = new byte[] { Message[5], Message[6] };
            return intToStatusString(AsciiBytesToInt(data, 16));
        }

        public Xamarin.Forms.Color getDriveStateColor()
        {
            byte[] data = new byte[] { Message[5], Message[6] };
            return intToStatusColor(AsciiBytesToInt(data, 16));
        }

        public int getTripCode() => AsciiBytesToInt(new byte[] { Message[7], Message[8] }, 16);

        /// <summary>
        /// Several codes share a label: 0x02 and 0x03 are both Tripped, 0x08–0x0F are all Foldback,
        /// and 0x40–0x42 are Overload. Any value not listed, such as 0x0004, returns the empty
        /// string.
        /// </summary>
        private string intToStatusString(int i)
        {
            string strStatus = "";

            switch(i)
            {
                case 0x0000:
                    strStatus = Globalisation.Resource.DriveStatus_Stopped;
                    break;
                case 0x0001:
                    strStatus = Globalisation.Resource.DriveStatus_Running;
                    break;
                case 0x0002:
                case 0x0003:
                    strStatus = Globalisation.Resource.DriveStatus_Tripped;
                    break;
                case 0x0010:
                case 0x0011:
                    strStatus = Globalisation.Resource.DriveStatus_StandbyActive;
                    break;
                case 0x0020:
                case 0x0021:
                    strStatus = Globalisation.Resource.DriveStatus_AutoTuneActive;
                    break;
                case 0x0008:
                case 0x0009:
                case 0x000A:
                case 0x000B:
                case 0x000C:
                case 0x000D:
                case 0x000E:
                case 0x000F:
                    strStatus = Globalisation.Resource.DriveStatus_FoldbackActive;
                    break;
                case 0x0080:
                case 0x0081:
                    strStatus = Globalisation.Resource.DriveStatus_Inhibit;
                    break;
                case 0x0040:
                case 0x0041:
                case 0x0042:
                    strStatus = Globalisation.Resource.DriveStatus_Overload;
                    break;
            }
                
            return strStatus;
        }

        private Xamarin.Forms.Color intToStatusColor(int i)
        {
            // Codes not listed below keep this default. These include the foldback range 0x08–0x0F
            // and auto-tune 0x20/0x21, which have labels but no colour of their own.
            Xamarin.Forms.Color color = App.CompanyColour.DarkOnLight.Text;
            switch (i)
            {
                case 0x0000:
                    // Stopped is red, like the trip, overload and inhibit codes; only 0x0001 is
                    // green, and the standby codes are orange.
                    color = Xamarin.Forms.Color.Red;
                    break;
                case 0x0001:
                    color = Xamarin.Forms.Color.Green;
                    break;
                case 0x0002:
                case 0x0003:
                    color = Color.Red;
                    break;
                case 0x0010:
                case 0x0011:
                    color = Color.Orange;
                    break;
                case 0x0040:
                case 0x0041:
                case 0x0042:
                case 0x0080:
                case 0x0081:
                    color = Color.Red;
                    break;
            }
            return color;
        }
    }
}
