using System;
using System.Collections.Generic;

namespace WelriVik.optibus
{
    /// <summary>
    /// Status and control register reply of a P drive (command 0x21), in the 38-byte layout of the
    /// E drive reply: state (5-6), trip code (7-8), digital inputs (9-10), configuration register
    /// (11-12), control mode (13-14), keypad restart mode and input function (15-18, not read
    /// here), maximum speed (19-22), maximum ramp speed (23-26, not read here), digital pot value
    /// (27-30) and motor speed (31-34).
    /// </summary>
    class OptibusStatusRequest_P_DriveMessageReply : OptiBusMessageReply
    {
        static readonly int MESSAGE_SIZE = 38;

        public OptibusStatusRequest_P_DriveMessageReply(List<byte> message) : base(message)
        {
        }

        protected override void CheckLength()
        {
            if (Message.Count != MESSAGE_SIZE) throw new BadOptiBusMessageException();
        }

        public int getDriveStateInt() => AsciiBytesToInt(new byte[] { Message[5], Message[6] }, 16);

        public DriveStatusForDisplay GetDriveStatusMsgs()
        {
            return intToStatusString(getDriveStateInt());
        }

        public Xamarin.Forms.Color getDriveStateColor()
        {
            return intToStatusColor(getDriveStateInt());
        }

        public int getTripCode() => AsciiBytesToInt(new byte[] { Message[7], Message[8] }, 16);

        /// <summary>
        /// The input byte as eight binary digits, bit 7 first; 5 gives "00000101".
        /// </summary>
        public string getDigitalInputStatus()
        {
            int a = AsciiBytesToInt(new byte[] { Message[9], Message[10] }, 16);
            return Convert.ToString(a, 2).PadLeft(8, '0');
        }

        /// <summary>
        /// Bit 0 of the inputs is the enable input.
        /// </summary>
        public bool isEnabled()
        {
            string bits = getDigitalInputStatus();
            return bits[bits.Length - 1] == '1';
        }

        private int getConfigurationRegister() => AsciiBytesToInt(new byte[] { Message[11], Message[12] }, 16);

        public int getControlMode() => AsciiBytesToInt(new byte[] { Message[13], Message[14] }, 16);

        public int getMaximumSpeed() => AsciiBytesToInt(new byte[] { Message[19], Message[20], Message[21], Message[22] }, 16);

        public int getDigitalPotValue() => AsciiBytesToInt(new byte[] { Message[27], Message[28], Message[29], Message[30] }, 16);

        public int getMotorSpeed() => AsciiBytesToInt(new byte[] { Message[31], Message[32], Message[33], Message[34] }, 16);

        /// <summary>
        /// The same state bits as the E drive: the first set bit of running, tripped, standby,
        /// autotune and inhibit gives the main status, external 24V and then a configuration
        /// register of 1 (undervolts) override it, and foldback or overload give the sub-status.
        /// </summary>
        private DriveStatusForDisplay intToStatusString(int i)
        {
            var drvstatus = new DriveStatusForDisplay();

            string mainstatus = "";
            string substatus = "";

            int parameters = getConfigurationRegister();

            if (i == 0x0000) mainstatus = Globalisation.Resource.DriveStatus_Stopped;
            else if ((i & 0x0001) != 0) mainstatus = Globalisation.Resource.DriveStatus_Running;
            else if ((i & 0x0002) != 0) mainstatus = Globalisation.Resource.DriveStatus_Tripped;
            else if ((i & 0x0010) != 0) mainstatus = Globalisation.Resource.DriveStatus_StandbyActive;
            else if ((i & 0x0020) != 0) mainstatus = Globalisation.Resource.DriveStatus_AutoTuneActive;
            else if ((i & 0x0080) != 0) mainstatus = Globalisation.Resource.DriveStatus_Inhibit;

            if ((i & 0x0004) != 0) mainstatus = Globalisation.Resource.DriveStatus_External24v;

            if (parameters == 1) mainstatus = Globalisation.Resource.DriveStatus_UnderVolts;

            if ((i & 8) != 0) substatus = Globalisation.Resource.DriveStatus_FoldbackActive;
            else if ((i & 64) != 0) substatus = Globalisation.Resource.DriveStatus_Overload;
            else if ((parameters & 8) != 0) substatus = Globalisation.Resource.DriveStatus_Overload;

            drvstatus.MainStatus = mainstatus;
            drvstatus.SubStatus = substatus;

            return drvstatus;
        }

        private Xamarin.Forms.Color intToStatusColor(int i)
        {
            Xamarin.Forms.Color color = App.CompanyColour.DarkOnLight.Text;

            if (i == 0x0000)
                color = Xamarin.Forms.Color.Red;
            else if ((i & 1) != 0)
                color = Xamarin.Forms.Color.Green;
            else if ((i & 2) != 0)
                color = Xamarin.Forms.Color.Red;
            else if ((i & 128) != 0)
                color = Xamarin.Forms.Color.Red;

            return color;
        }
    }
}
