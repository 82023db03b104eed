// Stand-in for the CLZF2 LZF packer (outside code no registry serves): LZF written from the format.
using System;
using System.IO;

public static class CLZF2 {

	const int HashBits = 14;
	const int MaxOffset = 8192;
	const int MaxLength = 264;

	public static byte[] Compress (byte[] input) {
		var output = new MemoryStream ();
		var table = new int[1 << HashBits];
		int n = input.Length;
		int literalStart = 0;
		int i = 0;
		while (i < n) {
			int length = 0;
			int offset = 0;
			if (i + 2 < n) {
				uint key = (uint)(input[i] << 16 | input[i + 1] << 8 | input[i + 2]);
				int h = (int)(key * 2654435761u >> (32 - HashBits));
				int candidate = table[h] - 1;
				table[h] = i + 1;
				if (candidate >= 0 && i - candidate <= MaxOffset && input[candidate] == input[i] && input[candidate + 1] == input[i + 1] && input[candidate + 2] == input[i + 2]) {
					length = 3;
					while (length < MaxLength && i + length < n && input[candidate + length] == input[i + length])
						length++;
					offset = i - candidate;
				}
			}
			if (length == 0) {
				i++;
				if (i - literalStart == 32) {
					WriteLiterals (output, input, literalStart, i);
					literalStart = i;
				}
				continue;
			}
			WriteLiterals (output, input, literalStart, i);
			int l = length - 2;
			int o = offset - 1;
			if (l < 7) {
				output.WriteByte ((byte)(l << 5 | o >> 8));
			} else {
				output.WriteByte ((byte)(7 << 5 | o >> 8));
				output.WriteByte ((byte)(l - 7));
			}
			output.WriteByte ((byte)(o & 0xff));
			i += length;
			literalStart = i;
		}
		WriteLiterals (output, input, literalStart, n);
		return output.ToArray ();
	}

	static void WriteLiterals (MemoryStream output, byte[] input, int start, int end) {
		while (start < end) {
			int count = Math.Min (32, end - start);
			output.WriteByte ((byte)(count - 1));
			output.Write (input, start, count);
			start += count;
		}
	}

	public static byte[] Decompress (byte[] input) {
		var output = new byte[Math.Max (64, input.Length * 4)];
		int o = 0;
		int i = 0;
		while (i < input.Length) {
			int control = input[i++];
			if (control < 32) {
				int count = control + 1;
				if (i + count > input.Length)
					throw new InvalidDataException ("LZF literal run past end of input");
				Grow (ref output, o + count);
				Array.Copy (input, i, output, o, count);
				i += count;
				o += count;
			} else {
				int length = control >> 5;
				if (length == 7)
					length += input[i++];
				length += 2;
				int back = o - ((control & 31) << 8 | input[i++]) - 1;
				if (back < 0)
					throw new InvalidDataException ("LZF back reference before start of output");
				Grow (ref output, o + length);
				for (int k = 0; k < length; k++)
					output[o++] = output[back++];
			}
		}
		Array.Resize (ref output, o);
		return output;
	}

	static void Grow (ref byte[] buffer, int needed) {
		if (needed > buffer.Length)
			Array.Resize (ref buffer, Math.Max (needed, buffer.Length * 2));
	}
}
