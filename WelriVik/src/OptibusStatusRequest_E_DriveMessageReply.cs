/*
 * Decodes the E-drive status reply, accepting both a 44-byte form and an older 38-byte form that
 * lacks the scaling display fields. Each getter reads fixed character positions and decodes them
 * with base 16. The drive state is a bit field. GetDriveStatusMsgs combines it with the
 * configuration register to pick a main and a sub status text, and getDriveStateColor picks a
 * colour from the same state. The scaling getters check the frame size and return 0 for the
 * shorter form instead of reading past its end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelriVik.optibus;
using WelriVik.Screens;
using WelriVik.Helpers;
using Xamarin.Forms;
namespace WelriVik
{
    class OptibusStatusRequest_E_DriveMessageReply : OptiBusMessageReply
    {
        private static readonly int MESSAGE_SIZE_OLD = 38;
        private static readonly int MESSAGE_SIZE = 44;

        public OptibusStatusRequest_E_DriveMessageReply(List<byte> message) : base(message)
        {
        }
        protected override void CheckLength()
        {
            if (Message.Count != MESSAGE_SIZE && Message.Count != MESSAGE_SIZE_OLD)
            {
                throw new BadOptiBusMessageException();
            }
        }

        public int getDriveStateInt()
        {
            byte[] driveState = new byte[] { Message[5], Message[6] };
            return OptiBusMessage.AsciiBytesToInt(driveState, 16);
        }

        public DriveStatusForDisplay GetDriveStatusMsgs()
        {
            return intToStatusString(getDriveStateInt());
        }

        public Color getDriveStateColor()
        {
            return intToStatusColor(getDriveStateInt());
        }

        public int getTripCode()
        {
            byte[] driveState = new byte[] { Message[7], Message[8] };
            return OptiBusMessage.AsciiBytesToInt(driveState, 16);
        }

        public int getDigitalInputStatusInt()
        {
            byte[] b = new byte[] { Message[9], Message[10] };
            return OptiBusMessage.AsciiBytesToInt(b, 16);
        }

        public string getDigitalInputStatus()
        {
            byte[] b = new byte[] { Message[9], Message[10] };
            int i = OptiBusMessage.AsciiBytesToInt(b, 16);
            // Convert.ToString with base 2 gives the bits most significant first, padded to at
            // least 8 characters: 5 becomes 00000101.
            string bitStr = Convert.ToString(i, 2).PadLeft(8, '0');
            return bitStr;
        }
        public bool isEnabled()
        {
            char[] charArray = getDigitalInputStatus().ToCharArray();
            // Reversing puts bit 0 first, so the result is bit 0 of the digital input value: 5
            // gives true and 4 gives false. Values above 255 give a longer string, but the first
            // reversed character is still bit 0.
            Array.Reverse(charArray);
            List<bool> statusList = new List<bool>();
            foreach(char b in charArray)
            {
                statusList.Add(b == '1' ? true : false);
            }
            return statusList[0];
        }

        public int getConfigurationRegister()
        {
            byte[] b = new byte[] { Message[11], Message[12] };
            return OptiBusMessage.AsciiBytesToInt(b, 16);
        }

        public int getControlMode()
        {
            byte[] b = new byte[] { Message[13], Message[14] };
            return OptiBusMessage.AsciiBytesToInt(b, 16);
        }

        public int getKeypadRestartMode()
        {
            byte[] b = new byte[] { Message[15], Message[16] };
            return OptiBusMessage.AsciiBytesToInt(b, 16);
        }

        public int getDigitalInputFunction()
        {
            byte[] b = new byte[] { Message[17], Message[18] };
            return OptiBusMessage.AsciiBytesToInt(b, 16);
        }

        public int getMaximumSpeed()
        {
            byte[] b = new byte[] { Message[19], Message[20], Message[21], Message[22] };
            return OptiBusMessage.AsciiBytesToInt(b, 16);
        }

        public int getMaximumRampSpeed()
        {
            byte[] b = new byte[] { Message[23], Message[24], Message[25], Message[26] };
            return OptiBusMessage.AsciiBytesToInt(b, 16);
        }

        public int getDigitalPotValue()
        {
            byte[] b = new byte[] { Message[27], Message[28], Message[29], Message[30] };
            return OptiBusMessage.AsciiBytesToInt(b, 16);
        }

        public int getMotorSpeed()
        {
            byte[] b = new byte[] { Message[31], Message[32], Message[33], Message[34] };
            return OptiBusMessage.AsciiBytesToInt(b, 16);
        }

        public int scalingDisplayControlRegister()
        {
            // Positions 35 to 40 exist only in the 44-byte form, because the 38-byte form ends
            // before them.
            if (Message.Count == MESSAGE_SIZE)
            {
                byte[] b = new byte[] { Message[35], Message[36] };
                return OptiBusMessage.AsciiBytesToInt(b, 16);
            }
            else
                return 0;
        }

        public int scalingDisplayValueRegister()
        {
            if (Message.Count == MESSAGE_SIZE)
            {
                byte[] b = new byte[] { Message[37], Message[38] ,Message[39], Message[40]};
                return OptiBusMessage.AsciiBytesToInt(b, 16);
            }
            else
                return 0;
        }

        private DriveStatusForDisplay intToStatusString(int i)
        {
            DriveStatusForDisplay t = new DriveStatusForDisplay();
            string _mainStatus = "";
            string _subStatus = "";
            // The configuration register is read once up front because it can override the main
            // status and also set the sub status.
            int configurationRegister = getConfigurationRegister();
            if (i == 0)
            {
                _mainStatus = Globalisation.Resource.DriveStatus_Stopped;
            }
            else              
            {
                // The checks run in priority order and only the first set bit wins, so 0x03 reads
                // as Running, not Tripped. A non-zero state with none of the bits 0x01, 0x02,
                // 0x10, 0x20 or 0x80, such as 0x08 alone, leaves the main status empty.
                if ((i & 0x01) != 0)
                {
                    _mainStatus = Globalisation.Resource.DriveStatus_Running;
                }
                else if ((i & 0x02) != 0)
                {
                    _mainStatus = Globalisation.Resource.DriveStatus_Tripped;
                }
                else if ((i & 0x10) != 0)
                {
                    _mainStatus = Globalisation.Resource.DriveStatus_StandbyActive;
                }
                else if ((i & 0x20) != 0)
                {
                    _mainStatus = Globalisation.Resource.DriveStatus_AutoTuneActive;
                }
                else if ((i & 0x80) != 0)
                {
                    _mainStatus = Globalisation.Resource.DriveStatus_Inhibit;
                }
            }

            // An exact configuration value of 1, not a bit test, replaces whatever main status was
            // chosen with UnderVolts, including Stopped.
            if (configurationRegister == 1)
            {
                _mainStatus = Globalisation.Resource.DriveStatus_UnderVolts;
            }

            // Sub status is chosen independently of the main status: foldback first, then overload
            // from state bit 0x40 or configuration bit 0x08. For example, state 0x42 gives Tripped
            // with Overload.
            if ((i & 0x08) != 0)
            {
                _subStatus = Globalisation.Resource.DriveStatus_FoldbackActive;
            }
            else if ((i & 0x40) != 0)
            {
                _subStatus = Globalisation.Resource.DriveStatus_Overload;
            }
            else if ((configurationRegister & 0x08) != 0)
            {
                _subStatus = Globalisation.Resource.DriveStatus_Overload;
            }

            t.MainStatus = _mainStatus;
            t.SubStatus = _subStatus;

            return t;
        }

        private Xamarin.Forms.Color intToStatusColor(int i)
        {
            // Only stopped, running and tripped get their own colours, and any other state, such
            // as standby 0x10, keeps this default. A state with both 0x01 and 0x02 set is green
            // because running is tested first.
            Xamarin.Forms.Color statusColor = App.CompanyColour.DarkOnLight.Text;
            if (i == 0)
            {
                statusColor = Xamarin.Forms.Color.Red;                
            }
            else
            {
                if ((i & 0x01) != 0)
                {
                    statusColor = Xamarin.Forms.Color.Green;
                }
                else if ((i & 0x02) != 0)
                {
                    statusColor = Xamarin.Forms.Color.Red;
                }
            }
            return statusColor;
        }
    }
}
