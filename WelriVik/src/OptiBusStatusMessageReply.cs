/*
 * Interprets a 12-byte drive status reply in which positions 5 and 6 hold the drive state and
 * positions 7 and 8 the trip code, each decoded with base 16. Two private switches turn the state
 * number into a localised text and a display colour. Both treat the value as exact codes, not as
 * separate bits. A state covered by neither switch keeps the defaults, an empty string and the
 * company dark-on-light text colour.
 */
using System.Collections.Generic;
using WelriVik.optibus;
using Xamarin.Forms;
using WelriVik.Helpers;

namespace WelriVik
{
    public class OptiBusStatusMessageReply : OptiBusMessageReply
    {
        private static readonly int MESSAGE_SIZE = 12;

        public OptiBusStatusMessageReply(List<byte> message) : base(message)
        {
        }

        protected override void CheckLength()
        {
            if (Message.Count != MESSAGE_SIZE)
            {
                throw new BadOptiBusMessageException();
            }
        }

        public int getDriveStateInt()
        {
            byte[] driveState = new byte[] { Message[5], Message[6] };
            return OptiBusMessage.AsciiBytesToInt(driveState, 16);
        }

        public string getDriveStateString()
        {
            byte[] driveState = new byte[] { Message[5], Message[6] };
            // getDriveStateString and getDriveStateColor each decode the same two characters again
            // rather than calling getDriveStateInt.
            return intToStatusString(OptiBusMessage.AsciiBytesToInt(driveState, 16));
        }

        public Xamarin.Forms.Color getDriveStateColor()
        {
            byte[] driveState = new byte[] { Message[5], Message[6] };
            return intToStatusColor(OptiBusMessage.AsciiBytesToInt(driveState, 16));
        }

        public int getTripCode()
        {
            byte[] driveState = new byte[] { Message[7], Message[8] };
            return OptiBusMessage.AsciiBytesToInt(driveState, 16);
        }

        private string intToStatusString(int i)
        {
            // Values not listed, such as 4 to 7 or 18, fall through and return this empty string.
            string statusString = "";
            switch (i)
            {
                case 0: { statusString = Globalisation.Resource.DriveStatus_Stopped; break; }
                case 1: { statusString = Globalisation.Resource.DriveStatus_Running; break; }
                // Codes 2 and 3 both map to Tripped, and pairs such as 16/17 or 32/33 likewise
                // share one text.
                case 2:
                case 3: { statusString = Globalisation.Resource.DriveStatus_Tripped; break; }

                case 8:
                case 9:
                case 10:
                case 11:
                case 12:
                case 13:
                case 14:
                case 15: { statusString = Globalisation.Resource.DriveStatus_FoldbackActive; break; }
                case 16:
                case 17: { statusString = Globalisation.Resource.DriveStatus_StandbyActive; break; }
                case 32:
                case 33: { statusString = Globalisation.Resource.DriveStatus_AutoTuneActive; break; }
                case 64:
                case 65:
                case 66: { statusString = Globalisation.Resource.DriveStatus_Overload; break; }
                case 128:
                case 129: { statusString = Globalisation.Resource.DriveStatus_Inhibit; break; }
            }
            return statusString;
        }

        private Xamarin.Forms.Color intToStatusColor(int i)
        {
            // This default is kept for every code not listed, including the foldback range 8 to 15
            // and auto-tune 32 and 33. Those states therefore show a text but no status colour.
            Xamarin.Forms.Color statusColor = App.CompanyColour.DarkOnLight.Text;
            switch (i)
            {
                // Stopped is red like the tripped, overload and inhibit codes; only running (1) is
                // green and standby is orange.
                case 0: { statusColor = Xamarin.Forms.Color.Red; break; }
                case 1: { statusColor = Xamarin.Forms.Color.Green; break; }
                case 2:
                case 3: { statusColor = Xamarin.Forms.Color.Red; break; }

                case 16:
                case 17: { statusColor = Xamarin.Forms.Color.Orange; break; }
                case 64:
                case 65:
                case 66: { statusColor = Xamarin.Forms.Color.Red; break; }
                case 128:
                case 129: { statusColor = Xamarin.Forms.Color.Red; break; }
            }
            return statusColor;
        }
    }
}
