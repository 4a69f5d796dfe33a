/*
 * Asks a drive over the Bluetooth comms link whether it supports scope capture and whether
 * triggered data is ready, returning both as a ScopeSupport.
 */
using System;

using System.Threading.Tasks;
using Xamarin.Forms;


namespace WelriVik
{
    class Scope_Helper
    {
        OptiBusMessageBuilder builder;

        public Scope_Helper()
        {
            builder = new OptiBusMessageBuilder();
        }

        public async Task<ScopeSupport> scopeDataAvailable(int DriveAddress, DriveDefinition driveDef)
        {
            Boolean HasScope = false;
            Boolean supportScope = false;
            // Drives whose protocol is "E2" are not queried and report no scope support.
            if (driveDef.driveCommsProtocol != "E2")
            {
                // Sends a scope transfer with selector 0xFF and 30 filler bytes.
                OptiBusMessage scopeDataAvailableMessageReq = builder.ScopeDataTransfer_P_drive(DriveAddress, 0xFF, GenerateBlankDataArray(30));

                OptiBusMessage ScopeAvailable_MessageRep = await App.BTComms.SendAndReceiveMessage(scopeDataAvailableMessageReq, 1000);
                // Only a scope reply counts as support; any other reply, null included, leaves
                // both flags false.
                if (ScopeAvailable_MessageRep is Optibus_ScopeDataTransferMessage_Reply)
                {
                    var scopeData = ((Optibus_ScopeDataTransferMessage_Reply)ScopeAvailable_MessageRep).getScopeStatus_0xFF();
                    // check scopeData to see if data is ready
                    HasScope = scopeData.Trigger_data_ready;
                    supportScope = true;
                }
                else
                {
                    if (ScopeAvailable_MessageRep is OptiBusErrorMessageReply && ((ScopeAvailable_MessageRep as OptiBusErrorMessageReply).GetErrorCode() == 0xff))
                    {
                        supportScope = false;
                    }
                }
            }

            return new ScopeSupport { driveSupportsScope = supportScope, hasScopeData = HasScope};
        }

        /// <summary>
        /// Always allocates 30 bytes whatever sizeOfArray is. A size under 30 leaves the remaining
        /// bytes 0x00, and a size over 30 throws IndexOutOfRangeException.
        /// </summary>
        byte[] GenerateBlankDataArray(Int32 sizeOfArray = 30)
        {
            byte[] blankDataArray = new byte[30];

            for (int i=0; i < sizeOfArray; i++)
            {
                blankDataArray[i] = 0x30; // set array to be "000...000"
            }
            return blankDataArray;
         }
    }
}
