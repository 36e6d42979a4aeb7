using System;
using System.IO;

internal sealed class XorStreamDecoder {
	public static MemoryStream DecodeXorStream(Stream input) {
		var reader = new BinaryReader(input);

		// skip the leading flag, then read the encoding flag
		reader.ReadBoolean();
		bool isEncoded = reader.ReadBoolean();

		// read the masked block and its key
		ushort size = reader.ReadUInt16();
		byte[] buffer = new Byte[size];
		reader.Read(buffer, 0, size);
		byte[] xKey = new Byte[4];
		reader.Read(xKey, 0, 4);

		// The 4-byte key repeats across the block: byte 5 uses xKey[1], since 5 % 4 = 1.
		for (int key = 0; key < size; key++)
			buffer[key] ^= xKey[key % 4];

		// The result is discarded, and a malformed block makes this throw before any copying.
		new BinaryReader(new MemoryStream(buffer, false)).ReadString();

		// copy remaining bytes to output buffer
		{
			MemoryStream output = new MemoryStream();
			// Both branches read from the same underlying input stream.
			if (isEncoded)
				StreamUtils.CopyStream(input, output);
			else
				CopyStream(reader.BaseStream, output);
			// Rewinds so callers read the copied payload from the start instead of at the end.
			output.Position = 0;

			return output;
		}
	}

	private static void CopyStream(Stream input, Stream output) {
		// Copy the rest of the input stream to the output stream
		byte[] temp = new byte[4096];

		while (true) {
			byte[] buffer = temp;
			int bytesRead = input.Read(buffer, 0, buffer.Length);

			if (bytesRead <= 0)
				break;
			output.Write(buffer, 0, bytesRead);
		}
	}
}
