/*
 * Declares the platform file-storage contract: a DDFS folder that can be cleared, written and
 * listed, plus general text and byte reads and writes, existence checks, deletion and folder
 * lookup.
 */
using System.Collections.Generic;

namespace WelriVik
{
	public interface IFileHelper
	{
		void ClearDdfsFolder();
		bool WriteDdfsFileToPhone(string fileName, byte[] Contents);
		IEnumerable<string> GetDDFSFiles();
		bool Exists(string filename);
		bool ExistsFW(string filename);
		void WriteText(string filename, string text);
		string ReadText(string filename);
		IEnumerable<string> GetFiles();
		void Delete(string filename);
		string folderPath(bool GetFilesFromMainOptiToolsFolder);

		byte[] readBytes(string filename);

		void writeBytes(string filename, byte[] bytes);
		void writeBytes(string filename, byte[] bytes, string folder);
	}
}
