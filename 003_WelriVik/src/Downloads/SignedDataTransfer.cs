using System.IO.Compression;
using System.Xml.Serialization;
using WelriVik.Definitions;
using WelriVik.Helpers;
using WelriVik.Utility;

namespace WelriVik.Downloads
{
    public class SignedDataTransfer
    {
        public byte[] Data;

        public byte[] Signature;

        /// <summary>
        /// A new instance holds empty Data and a one-byte Signature, so neither array starts null.
        /// </summary>
        public SignedDataTransfer()
        {
            this.Data = new byte[] { };
            this.Signature = new byte[] { 0xFF };
        }
    }
}
