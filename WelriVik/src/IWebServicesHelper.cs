/*
 * Declares the download service: each file kind (drive firmware, option firmware, DDFS) has a list
 * call filtered by company and key version and a download call that returns a SignedDataTransfer.
 */
using WelriVik.Downloads;

namespace WelriVik
{
	public interface IWebServicesHelper
	{
		string FileURL

		{ get; set; }

		string[] GetDriveFirmwareFileList(string Company, int keyVersion);

		SignedDataTransfer DownloadDriveFirmwareFile(string Company, string File);

		string[] GetOptionFirmwareFileList(string Company, string OptionName, int keyVersion);

		SignedDataTransfer DownloadOptionFirmwareFile(string Company, string OptionName, string File);

		string[] GetDDFSFileList(string Company, int keyVersion);

		SignedDataTransfer DownloadDDFSFile(string Company, string File);
	}
}
