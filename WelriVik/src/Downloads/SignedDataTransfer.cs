using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Xml.Serialization;
using WelriVik.Helpers;

namespace WelriVik.Downloads
{
    /// <summary>
    /// Signed data as the download server sends it and as it is kept on the phone: an
    /// XmlSerializer document holding Data and Signature (base64). Signature is RSA PKCS#1 v1.5
    /// over the SHA-256 of Data, checked against the public key given to SetKey.
    /// </summary>
    public class SignedDataTransfer
    {
        public byte[] Data;

        public byte[] Signature;

        private RSA _key;

        /// <summary>
        /// A new instance holds empty Data and a one-byte Signature, so neither array starts null.
        /// </summary>
        public SignedDataTransfer()
        {
            this.Data = new byte[] { };
            this.Signature = new byte[] { 0xFF };
        }

        /// <summary>
        /// Data itself, not a copy, under the name of the web service's transfer type.
        /// </summary>
        [XmlIgnore]
        public byte[] ShallowCopySignedData
        {
            get { return Data; }
            set { Data = value; }
        }

        /// <summary>
        /// Signature itself, not a copy, under the name of the web service's transfer type.
        /// </summary>
        [XmlIgnore]
        public byte[] ShallowCopySignature
        {
            get { return Signature; }
            set { Signature = value; }
        }

        public static SignedDataTransfer Deserialize(string path)
        {
            using (var stream = File.OpenRead(path))
            {
                return (SignedDataTransfer)new XmlSerializer(typeof(SignedDataTransfer)).Deserialize(stream);
            }
        }

        public void Serialize(string path)
        {
            using (var stream = File.Create(path))
            {
                new XmlSerializer(typeof(SignedDataTransfer)).Serialize(stream, this);
            }
        }

        /// <summary>
        /// Takes the public key as RSA key XML (RSAKeyValue with Modulus and Exponent).
        /// </summary>
        public void SetKey(string rsaKeyXml)
        {
            _key = RSA.Create();
            _key.FromXmlString(rsaKeyXml);
        }

        /// <summary>
        /// False without a key, or when Data or Signature was changed after signing.
        /// </summary>
        public bool ValidSignature()
        {
            if (_key == null || Data == null || Signature == null)
            {
                return false;
            }
            try
            {
                return _key.VerifyData(Data, Signature, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            }
            catch (CryptographicException)
            {
                return false;
            }
        }
    }
}
