/*
 * Parses an E drive status reply of either 38 or 44 bytes; both share the fields from offset 5 to
 * 34. These are the state, trip code, digital inputs, configuration register, control and restart
 * modes, input function, and four-character speed and pot values. Only the 44-byte form carries
 * the scaling display registers at offsets 35–40, and for a 38-byte reply those getters return 0.
 * The state code is read as a set of bit flags and combined with the configuration register into a
 * main and a sub status. The colour depends on the state flags alone.
 */
using WelriVik.Screens;
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace WelriVik.optibus
{
    class OptibusStatusRequest_E_DriveMessageReply : OptiBusMessageReply
    {
        static readonly int MESSAGE_SIZE_OLD = 38;
        static readonly int MESSAGE_SIZE = 44;

        public OptibusStatusRequest_E_DriveMessageReply(List<byte> message) : base(message)
        {
        }

        protected override void CheckLength()
        {
            // Both lengths pass. Every getter except the scaling ones reads offsets no higher than
            // 34, which fit in the shorter form.
            if (Message.Count != MESSAGE_SIZE && Message.Count != MESSAGE_SIZE_OLD) throw new BadOptiBusMessageException();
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

        public int getDigitalInputStatusInt() => AsciiBytesToInt(new byte[] { Message[9], Message[10] }, 16);

        public string getDigitalInputStatus()
        {
            int a = AsciiBytesToInt(new byte[] { Message[9], Message[10] }, 16);
            // The value is written in base 2 and left-padded to eight characters, e.g. 5 becomes
            // "00000101"; values above 255 produce longer strings.
            return Convert.ToString(a, 2).PadLeft(8, '0');
        }

        public bool isEnabled()
        {
            char[] chars = getDigitalInputStatus().ToCharArray();
            // After reversing, the first character is the least significant bit, so the result is
            // bit 0 of the digital input value; for "00000101" it is true.
            Array.Reverse(chars);
            List<bool> res = new List<bool>();
            foreach (var c in chars)
            {
                res.Add(c == '1');
            }
            return res[0];
        }

        public int getConfigurationRegister() => AsciiBytesToInt(new byte[] { Message[11], Message[12] }, 16);
        
        public int getControlMode() => AsciiBytesToInt(new byte[] { Message[13], Message[14] }, 16);

        public int getKeypadRestartMode() => AsciiBytesToInt(new byte[] { Message[15], Message[16] }, 16);

        public int getDigitalInputFunction() => AsciiBytesToInt(new byte[] { Message[17], Message[18] }, 16);
        public int getMaximumSpeed() => AsciiBytesToInt(new byte[] { Message[19], Message[20], Message[21], Message[22] }, 16);

        public int getMaximumRampSpeed() => AsciiBytesToInt(new byte[] { Message[23], Message[24], Message[25], Message[26] }, 16);

        public int getDigitalPotValue() => AsciiBytesToInt(new byte[] { Message[27], Message[28], Message[29], Message[30] }, 16);

        public int getMotorSpeed() => AsciiBytesToInt(new byte[] { Message[31], Message[32], Message[33], Message[34] }, 16);

        public int scalingDisplayControlRegister()
        {
            // The message length, not its content, decides whether a scaling value exists, so
            // callers see the same 0 for a real zero and for a short reply.
            if (Message.Count == MESSAGE_SIZE)
            {
                return AsciiBytesToInt(new byte[] { Message[35], Message[36] }, 16);
               
            }
            return 0;
        }

        public int scalingDisplayValueRegister()
        {
            if (Message.Count == MESSAGE_SIZE)
            {
                return AsciiBytesToInt(new byte[] { Message[37], Message[38], Message[39], Message[40] }, 16);
               
            }
            return 0;
        }

        private DriveStatusForDisplay intToStatusString(int i)
        {
            var drvstatus = new DriveStatusForDisplay();

            string mainstatus = "";
            string substatus = "";

            // The configuration register is read once and used twice: a value of 1 forces the
            // under-volts main status, and bit 8 gives Overload as a sub status. The main status
            // takes the first set flag in this order: running 0x01, tripped 0x02, standby 0x10,
            // auto-tune 0x20, inhibit 0x80. A state of exactly 0 means stopped.
            int configuration = getConfigurationRegister();

            // Stop
            if (i == 0x0000) mainstatus = Globalisation.Resource.DriveStatus_Stopped;
            else if ((i & 0x0001) != 0) mainstatus = Globalisation.Resource.DriveStatus_Running;
            else if ((i & 0x0002) != 0) mainstatus = Globalisation.Resource.DriveStatus_Tripped;
            else if ((i & 0x0010) != 0) mainstatus = Globalisation.Resource.DriveStatus_StandbyActive;
            else if ((i & 0x0020) != 0) mainstatus = Globalisation.Resource.DriveStatus_AutoTuneActive;
            else if ((i & 0x0080) != 0) mainstatus = Globalisation.Resource.DriveStatus_Inhibit;

            // This runs after the chain, so bit 0x04 replaces whatever it chose; e.g. 0x0005 shows
            // External 24V rather than Running.
            if ((i & 0x0004) != 0) mainstatus = Globalisation.Resource.DriveStatus_External24v;

            // Checked last, so a configuration value of exactly 1 overrides every state flag; a
            // value with other bits set, such as 9, does not.
            if (configuration == 1) mainstatus = Globalisation.Resource.DriveStatus_UnderVolts;

            // The sub status is set apart from the main one: foldback bit 8 wins over overload bit
            // 64, and configuration bit 8 also gives Overload. For example, state 0x0041 yields
            // Running with Overload, while 0x0040 alone leaves the main status empty.
            if ((i & 8) != 0) substatus = Globalisation.Resource.DriveStatus_FoldbackActive;
            else if ((i & 64) != 0) substatus = Globalisation.Resource.DriveStatus_Overload;
            else if ((configuration & 8) != 0) substatus = Globalisation.Resource.DriveStatus_Overload;

            drvstatus.MainStatus = mainstatus;
            drvstatus.SubStatus = substatus;

            return drvstatus;
        }

        private Xamarin.Forms.Color intToStatusColor(int i)
        {
            Xamarin.Forms.Color color = App.CompanyColour.DarkOnLight.Text;

            // Flags are tested in the same priority as the main status, so 0x0003 is green because
            // the running bit is checked before the trip bit. A state holding only 0x0004, 0x0010
            // or 0x0020 keeps the default text colour.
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
