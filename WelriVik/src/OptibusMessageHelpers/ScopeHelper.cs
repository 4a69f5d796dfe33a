/*
 * Asks a drive whether it supports scope capture and has captured data ready. ScopeDataAvailable
 * sends one scope data transfer request with index 255 and a blank 30-byte payload. Both flags
 * stay false unless a scope transfer reply comes back; then support is true and data readiness
 * comes from the reply's trigger status.
 */
using System;
using System.Threading.Tasks;
using WelriVik.optibus;
using static WelriVik.optibus.OptiBusMessageBuilder;

namespace WelriVik.OptibusMessageHelpers
{
    class ScopeSupport
    {
        internal bool DriveSupportsScope { get; set; }
        internal bool HasScopeData { get; set; }
    }
    class ScopeHelper
    {
        private OptiBusMessageBuilder _builder;

        public ScopeHelper()
        {            
            _builder = new OptiBusMessageBuilder();            
        }

        public async Task<ScopeSupport> ScopeDataAvailable(int driveAddress, DriveDefinition driveDef)
        {           
            bool hasScope = false;
            bool supportScope = false;

            // Drives using the E2 protocol are not asked and report no support.
            if (driveDef.driveCommsProtocol != "E2")
            {
                var scopeStatusReadMessage = _builder.ScopeDataTransfer_P_drive(driveAddress, 255, OptiBusMessage.GenerateBlankMsg(30));
                var response = await App.CommsConnection.SendAndReceiveMessage(scopeStatusReadMessage);
                if (response is Optibus_ScopeDataTransferMessage_Reply r)
                {
                    var replyResponse = r.getScopeStatus_0xFF();
                    hasScope = replyResponse.Trigger_data_ready;
                    supportScope = true;
                }
            }
            return new ScopeSupport { DriveSupportsScope = supportScope, HasScopeData = hasScope };
        }

    }
}
