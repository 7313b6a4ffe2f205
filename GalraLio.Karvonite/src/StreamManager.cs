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
				output.Write(buffer, 0, StreamManager.ReadBlock(input, buffer, Convert.ToInt32(bytes)));
				return;
			}
			long read = 0;
			// For example, 150000 bytes gives 2 full blocks of 65535 and a 18930-byte tail.
			int blocks = Convert.ToInt32(decimal.Truncate(bytes / bufferSize));
			for (int i = 0; i < blocks; i++) {
				int length = StreamManager.ReadBlock(input, buffer, bufferSize);
				read += length;
				output.Write(buffer, 0, length);
			}
			read = StreamManager.ReadBlock(input, buffer, Convert.ToInt32(bytes - read));
			output.Write(buffer, 0, Convert.ToInt32(read));
		}

		/// <summary>
		/// Reads until count bytes are in the buffer or input ends; a read may return fewer bytes
		/// than asked. Returns the number of bytes read.
		/// </summary>
		private static int ReadBlock(Stream input, byte[] buffer, int count) {
			int read = 0;
			int length;
			while (read < count && (length = input.Read(buffer, read, count - read)) > 0) {
				read += length;
			}
			return read;
		}
	}
}
