/*
 * Wraps the platform NFC implementation from DependencyService and gives fixed fallback answers
 * when none is registered: not supported, not enabled, a cancelled operating state. On creation a
 * registered implementation is reset to the inhibited operating state with an unknown support
 * state.
 */
using WelriVik.Screens;
using Xamarin.Forms;
using System;

namespace WelriVik.Helpers
{
    public class nfcHelper : InfcHelper
    {
        InfcHelper NfcHelper;

        public nfcHelper()
        {
            NfcHelper = DependencyService.Get<InfcHelper>();

            // Without a registered implementation the constructor does nothing and each query
            // method below falls back.
            if (NfcHelper != null)
            {
                NfcHelper.SetNFC_OperatingState(nfcOperatingState.mode_Inhibited);
                NfcHelper.SetNFC_SupportState(nfcSupportState.Unknown);
            }
        }

        public bool NFCSupported()
        {
            return ((NfcHelper != null) && NfcHelper.NFCSupported());
        }

        public bool NFCEnabled()
        {
            return ((NfcHelper != null) && NfcHelper.NFCEnabled());
        }

        public nfcOperatingState GetNFC_OperatingState()
        {
            if (NfcHelper != null)
            {
                return NfcHelper.GetNFC_OperatingState();
            }
            // Cancelled is reported when no platform implementation exists, and the setters return
            // false in that case.
            return nfcOperatingState.mode_Cancelled;
        }

        public bool SetNFC_OperatingState(nfcOperatingState Mode)
        {
            return ((NfcHelper != null) && NfcHelper.SetNFC_OperatingState(Mode));
        }

        public nfcSupportState GetNFC_SupportState()
        {
            if (NfcHelper != null)
            {
                return NfcHelper.GetNFC_SupportState();
            }
            return nfcSupportState.NotSupported;
        }

        public bool SetNFC_SupportState(nfcSupportState Mode)
        {
            return ((NfcHelper != null) && NfcHelper.SetNFC_SupportState(Mode));
        }

        public bool CreateNFCDataFiles()
        {
            return ((NfcHelper != null) && NfcHelper.CreateNFCDataFiles());
        }

        public event EventHandler NFC_StateChanged
        {
            // Handlers are added directly to the platform implementation's event, so this wrapper
            // raises nothing itself.
            add { NfcHelper.NFC_StateChanged += value; }
            remove { NfcHelper.NFC_StateChanged -= value; }
        }
    }
}
