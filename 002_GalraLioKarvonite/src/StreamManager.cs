using System;
using System.IO;

namespace GalraLio.Karvonite {
	internal static class StreamManager {
		private const int bufferSize = 65535;

		/// <summary>
		/// Copies until input ends, starting from the current positions of both streams.
		/// </summary>
		internal static void CopyStream(Stream input, Stream output) {
			int length;
			byte[] buffer = new byte[StreamManager.bufferSize];

			while ((length = input.Read(buffer, 0, bufferSize)) > 0) {
				output.Write(buffer, 0, length);
			}
			output.Flush();
		}

		internal static void CopyStream(Stream input, long bytes, Stream output) {
			byte[] buffer = new byte[StreamManager.bufferSize];
			if (bytes <= bufferSize) {
				input.Read(buffer, 0, Convert.ToInt32(bytes));
				output.Write(buffer, 0, Convert.ToInt32(bytes));
				return;
			}
			long read = 0;
			// For example, 150000 bytes gives 2 full blocks of 65535 and a 18930-byte tail.
			int blocks = Convert.ToInt32(decimal.Truncate(bytes / bufferSize));
			for (int i = 0; i < blocks; i++) {
				read += input.Read(buffer, 0, bufferSize);
				output.Write(buffer, 0, bufferSize);
			}
			read = input.Read(buffer, 0, Convert.ToInt32(bytes - read));
			output.Write(buffer, 0, Convert.ToInt32(read));
		}
	}
}
