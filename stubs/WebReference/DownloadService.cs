// Stand-in for WelriVik.Droid.WebReference, the download server's SOAP client. No request leaves the process: the
// server runs here and answers from its store folder (StoreFolder, by default the "store" folder copied beside this
// assembly): drive definitions (*.ddfs) at its top, drive firmware in "firmware", option firmware in
// "options/<option name>". Every stored file is already signed with the store's own key (sign.sh), so a reply
// carries the file's data with the signature the store holds for it; a file changed after signing reaches the app
// with a signature that no longer fits. The store holds one company's files and one key version, so the company and
// keyVersion arguments choose nothing. Url is only recorded. Only the members the app calls.
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;

namespace WelriVik.Droid.WebReference
{
    public class DownloadService : IDisposable
    {
        /// <summary>Where the server's files are; set it to serve another store.</summary>
        public static string StoreFolder { get; set; } =
            Path.Combine(Path.GetDirectoryName(typeof(DownloadService).Assembly.Location), "store");

        public string Url { get; set; }

        public DefinitionFileDetails[] GetDefinitionFileList(string company, int keyVersion = 0)
        {
            return List(StoreFolder, "*.ddfs").Select(name => new DefinitionFileDetails { filename = name }).ToArray();
        }

        public SignedDataTransfer GetDefinitionFile(string company, string file)
        {
            return Read(StoreFolder, "*.ddfs", file);
        }

        public string[] GetFirmwareFileList(string company, int keyVersion = 0)
        {
            return List(Path.Combine(StoreFolder, "firmware"), "*");
        }

        public SignedDataTransfer GetFirmwareFile(string company, string file)
        {
            return Read(Path.Combine(StoreFolder, "firmware"), "*", file);
        }

        public string[] GetOptionFirmwareFileList(string company, string optionName, int keyVersion = 0)
        {
            return List(OptionFolder(optionName), "*");
        }

        /// <summary>path is "/" + option name + "/" + file name.</summary>
        public SignedDataTransfer GetOptionFirmwareFile(string company, string path)
        {
            int split = path.LastIndexOf('/');
            return Read(OptionFolder(path.Substring(0, split).TrimStart('/')), "*", path.Substring(split + 1));
        }

        public void Dispose()
        {
        }

        static string OptionFolder(string optionName)
        {
            return Path.Combine(StoreFolder, "options", optionName);
        }

        static string[] List(string folder, string pattern)
        {
            return Directory.Exists(folder)
                ? Directory.GetFiles(folder, pattern).Select(Path.GetFileName).OrderBy(name => name, StringComparer.Ordinal).ToArray()
                : new string[0];
        }

        /// <summary>Only a file that the matching list offers is served; any other name is a server fault.</summary>
        static SignedDataTransfer Read(string folder, string pattern, string file)
        {
            if (!List(folder, pattern).Contains(file))
                throw new FileNotFoundException("The download server has no such file", file);
            using (var stream = File.OpenRead(Path.Combine(folder, file)))
                return (SignedDataTransfer)new XmlSerializer(typeof(SignedDataTransfer)).Deserialize(stream);
        }
    }

    /// <summary>One entry of the server's definition list.</summary>
    public class DefinitionFileDetails
    {
        public string filename;
    }

    /// <summary>The server's reply: a file's data and its signature, kept in the store as
    /// &lt;SignedDataTransfer&gt;&lt;Data&gt;base64&lt;/Data&gt;&lt;Signature&gt;base64&lt;/Signature&gt;.</summary>
    [XmlRoot("SignedDataTransfer")]
    public class SignedDataTransfer
    {
        [XmlElement("Data")]
        public byte[] ShallowCopySignedData { get; set; }

        [XmlElement("Signature")]
        public byte[] ShallowCopySignature { get; set; }
    }
}
