/*
 * Serializable record holding a file name, drive type, firmware version and file version; both
 * versions start at zero.
 */
using WelriVik;
using System;
using System.Xml.Serialization;

namespace WelriVik.Downloads

{
	[Serializable()]
	public class DefinitionFileDetails
	{
		public string filename;
		public string driveType;
		public decimal firmwareVersion = 0;
		public int fileVersion = 0;
		
	}
}
