/*
 * Implements IWebServicesHelper by calling a DownloadService web service proxy at FileURL to list
 * and fetch drive firmware, option firmware and definition files for a company. Each method builds
 * a new proxy, points it at FileURL, which callers must set first, and calls one remote operation.
 * List methods return file names. Download methods copy the response's signed data and signature
 * into a SignedDataTransfer.
 */
using WelriVik.Droid.WebReference;
using WelriVik.Downloads;
using WelriVik.Helpers;
using System.Linq;
using System.Net;
using SignedDataTransfer = WelriVik.Downloads.SignedDataTransfer;

namespace WelriVik.Droid
{
    public class WebServicesHelper : IWebServicesHelper
    {
        public string FileURL { get; set; }

        public string[] GetDriveFirmwareFileList(string Company, int keyVersion )
        {
            // This is a static, process-wide setting. Requests stop sending an Expect:
            // 100-continue header and no longer wait for an interim reply before sending the body.
            ServicePointManager.Expect100Continue = false;

            var service = new DownloadService();
            service.Url = FileURL;

            return service.GetFirmwareFileList(Company, keyVersion);
        }

        public SignedDataTransfer DownloadDriveFirmwareFile(string Company, string File)
        {
            ServicePointManager.Expect100Continue = false;
            
            var service = new DownloadService();
            service.Url = FileURL;

            var sdt = new SignedDataTransfer();

            var response = service.GetFirmwareFile(Company, File);
            // Only these two fields are copied, which moves the result from the web-reference
            // response into the WelriVik.Downloads transfer type.
            sdt.ShallowCopySignedData = response.ShallowCopySignedData;
            sdt.ShallowCopySignature = response.ShallowCopySignature;

            service.Dispose();

            return sdt;
        }
        
        public string[] GetOptionFirmwareFileList(string Company, string OptionName, int keyVersion)
        {
            ServicePointManager.Expect100Continue = false;

            var service = new DownloadService();
            service.Url = FileURL;

            return service.GetOptionFirmwareFileList(Company, OptionName, keyVersion);
        }

        public SignedDataTransfer DownloadOptionFirmwareFile(string Company, string OptionName, string File)
        {
            ServicePointManager.Expect100Continue = false;
            
            var service = new DownloadService();
            service.Url = FileURL;

            var sdt = new SignedDataTransfer();

            // The remote path is built from the option and file names, so OptionName "X" and File
            // "f.bin" give "/X/f.bin".
            var response = service.GetOptionFirmwareFile(Company, "/" + OptionName + "/" + File);
            sdt.ShallowCopySignedData = response.ShallowCopySignedData;
            sdt.ShallowCopySignature = response.ShallowCopySignature;
            service.Dispose();

            return sdt;
        }

        public string[] GetDDFSFileList(string Company, int keyVersion)
        {
            ServicePointManager.Expect100Continue = false;
            
            var service = new DownloadService();
            service.Url = FileURL;
            var definitionFiles = service.GetDefinitionFileList(Company, keyVersion);

            // A null reply becomes an empty list. Otherwise each entry's filename is kept in reply
            // order, so two entries give two names.
            var fileArray = definitionFiles != null ? definitionFiles.Select(definitionFile => definitionFile.filename).ToList() : new string[] { }.ToList();
            service.Dispose();
            return fileArray.ToArray();
        }

        public SignedDataTransfer DownloadDDFSFile(string Company, string File)
        {
            ServicePointManager.Expect100Continue = false;
            
            var service = new DownloadService();
            service.Url = FileURL;
            
            var sdt = new SignedDataTransfer();


            var response = service.GetDefinitionFile(Company, File);
            sdt.ShallowCopySignedData = response.ShallowCopySignedData;
            sdt.ShallowCopySignature = response.ShallowCopySignature;

            service.Dispose();

            return sdt;
        }
    }
}
