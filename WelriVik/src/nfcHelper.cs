/*
 * Wraps the platform NFC implementation from DependencyService and forwards every query, setter
 * and the state-change event to it unchanged.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace WelriVik
{
    public class nfcHelper : InfcHelper
    {
        InfcHelper NfcHelper;
        /// <summary>
        /// Handlers are added to and removed from the platform object itself rather than being
        /// stored here.
        /// </summary>
        public event EventHandler NFC_StateChanged
        {
            add => NfcHelper.NFC_StateChanged += value;
            remove => NfcHelper.NFC_StateChanged -= value;
        }

        public nfcHelper()
        {
            // DependencyService.Get returns a shared instance by default, so each new nfcHelper
            // resets the operating state to inhibited and the support state to unknown for every
            // holder of that instance.
            NfcHelper = DependencyService.Get<InfcHelper>();
            NfcHelper.SetNFC_OperatingState(nfcOperatingState.mode_Inhibited);
            NfcHelper.SetNFC_SupportState(nfcSupportState.Unknown);
        }

        public bool NFCSupported()
        {
            return NfcHelper.NFCSupported();
        }

        public bool NFCEnabled()
        {
            return NfcHelper.NFCEnabled();
        }

        public nfcOperatingState GetNFC_OperatingState()
        {
            return NfcHelper.GetNFC_OperatingState();
        }

        public bool SetNFC_OperatingState(nfcOperatingState Mode)
        {
            return NfcHelper.SetNFC_OperatingState(Mode);
        }

        public nfcSupportState GetNFC_SupportState()
        {
            return NfcHelper.GetNFC_SupportState();
        }

        public bool SetNFC_SupportState(nfcSupportState Mode)
        {
            return NfcHelper.SetNFC_SupportState(Mode);
        }

        public bool CreateNFCDataFiles()
        {
            return NfcHelper.CreateNFCDataFiles();
        }
    }
}
