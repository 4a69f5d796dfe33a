using WelriVik;
using System;
using System.IO;
using System.IO.Compression;
using System.Collections;

namespace WelriVik.Downloads
{
	public class CompressionUtils
	{
		private const int OUTPUT_BLOCK_SIZE = 1024;
		
		/// <summary>
		/// Wraps the caller's stream, which stays open when the returned stream is closed; data is
		/// only complete after closing it.
		/// </summary>
		public static Stream Compress(Stream plain)
		{
			return new GZipStream(plain, CompressionMode.Compress, true);
		}

		public static byte []Compress (byte[] plain)
		{
			if(plain == null) return null;
			
			try {
				MemoryStream ms = new MemoryStream();
				GZipStream gz = new GZipStream(ms, CompressionMode.Compress, true);
				gz.Write(plain, 0, plain.Length);
				// Closing flushes the gzip footer into ms, so ms.Length is only final after this.
				gz.Close();
				byte[] comp = new byte[ms.Length];
				ms.Position = 0;
				ms.Read(comp, 0, (int)ms.Length);
				return comp;
			}
			catch (System.Exception ) {
				//some error, return null
				return null;
			}
		}

		/// <summary>
		/// Closing the returned stream also closes the given stream.
		/// </summary>
		public static Stream Decompress(Stream ms)
		{
			return new GZipStream(ms, CompressionMode.Decompress);
		}
		
		public static byte[] Decompress(byte[] comp)
		{
			if(comp == null) return null;
			
			ArrayList blockList = new ArrayList();
			try {
				//create input and output memory stream
				MemoryStream ms2 = new MemoryStream(comp);
				GZipStream gz2 = new GZipStream(ms2, CompressionMode.Decompress);
				int read;
				byte[] readBlock;
				//decompress fixed number of bytes until all decompressed
				do {
					readBlock = new byte[OUTPUT_BLOCK_SIZE];
					// A stream read may return fewer bytes than asked before the end, so each block is filled.
					read = gz2.ReadAtLeast(readBlock, OUTPUT_BLOCK_SIZE, false);
					blockList.Add(readBlock);
				} while (read == OUTPUT_BLOCK_SIZE);

				//place all data into a single array
				byte[] plain= new byte[(blockList.Count - 1) * OUTPUT_BLOCK_SIZE + read];
				int offset = 0;
				for (int i = 0; i < blockList.Count; i++) {
					byte[] block = ((byte[])blockList[i]);
					if(i + 1 < blockList.Count) {
						System.Array.Copy(block, 0, plain, offset, block.Length);
					}
					else {
						// Only the last block is partly filled, so copy just its read bytes.
						System.Array.Copy(block, 0, plain, offset, read);
					}
					offset += block.Length;
				}
				return plain;
			}
			catch {
				//some error, return null
				return null;
			}			
		}

	}
}
