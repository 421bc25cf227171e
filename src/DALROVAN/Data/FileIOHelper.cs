using System;
using System.IO;

namespace DALROVAN.Data
{
	// File access of the editor's config export (SLotDataFile.processWebData/processNormalData).
	public static class FileIOHelper
	{
		public static byte[] ReadBytes(string path)
		{
			return File.Exists(path) ? File.ReadAllBytes(path) : null;
		}

		// The export's hiding of the config files is not rebuilt: configs stay plain JSON.
		public static void XorDataFile(string path)
		{
			throw new NotSupportedException("config files are plain JSON; the XOR export is not supported");
		}
	}
}
