using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using PCLExt.FileStorage;
using WelriVik.Downloads;
using WelriVik.Globalisation;

namespace WelriVik.Parameter
{
    /// <summary>
    /// A stick firmware file (.upgas) in the firmware folder. Its name ends in the firmware's
    /// version as the stick reports it, version.revision.svn (for example
    /// "OptiStickSmart_3.10.002.125.upgas"); its contents are a FLASH document, signed by the
    /// download server (SignedDataTransfer, checked with APP_Resource.RSA_PublicKey), or in old
    /// files the FLASH document alone.
    /// </summary>
    internal class OptiStickFirmwareFile : BaseFile
    {
        private static readonly Regex VersionInName = new Regex(@"(\d+\.\d+\.\d+)\.(\d+)$");

        public OptiStickFirmwareFile(IFile file) : base(file)
        {
            var match = VersionInName.Match(System.IO.Path.GetFileNameWithoutExtension(file.Name));
            if (match.Success)
            {
                FirmwareVersionString = match.Value;
                FileSvn = int.Parse(match.Groups[2].Value);
            }
        }

        /// <summary>0 when the name carries no version.</summary>
        public int FileSvn { get; }

        public string FirmwareVersionString { get; } = "";

        /// <summary>A .upgas file whose name gives its version and whose signature is good.</summary>
        public bool IsValidFirmwareFile
        {
            get
            {
                if (FileSvn == 0 || !Name.EndsWith(Cmn_Resource.fileEx_stickFwareUpgrade, StringComparison.OrdinalIgnoreCase))
                {
                    return false;
                }

                try
                {
                    return FileContents != null;
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>The signed contents; throws when the file is not signed or its signature is bad.</summary>
        public FLASH FileContents
        {
            get
            {
                var signedData = SignedDataTransfer.Deserialize(Path);
                signedData.SetKey(APP_Resource.RSA_PublicKey);
                if (!signedData.ValidSignature())
                {
                    throw new InvalidDataException("The firmware file's signature is not valid");
                }

                return Read(signedData.Data);
            }
        }

        /// <summary>An old unsigned file: the FLASH document as it is.</summary>
        public FLASH FileContents_unsigned => Read(File.ReadAllBytes(Path));

        private static FLASH Read(byte[] xml)
        {
            using (var stream = new MemoryStream(xml))
            {
                return (FLASH)new XmlSerializer(typeof(FLASH)).Deserialize(stream);
            }
        }
    }
}
