// A real replacement for the CLZF2 plugin: LZF compression (raw LZF stream, no header), written from the format.
// Control byte c < 32: c + 1 literal bytes follow. Otherwise a back reference: length - 2 in the top 3 bits
// (7 means an extra byte adds to it), offset - 1 in the low 5 bits and the next byte (13 bits, up to 8192).
using System;

public static class CLZF2
{
	const int HashBits = 14, MaxOffset = 8192, MaxMatch = 7 + 255 + 2;

	public static byte[] Compress(byte[] input)
	{
		int n = input.Length, ip = 0, op = 0, anchor = 0;
		var output = new byte[n + n / 32 + 2];
		var table = new int[1 << HashBits];
		while (ip + 2 < n)
		{
			uint h = (uint)(input[ip] << 16 | input[ip + 1] << 8 | input[ip + 2]) * 2654435761u >> (32 - HashBits);
			int r = table[h] - 1, off = ip - r - 1;
			table[h] = ip + 1;
			if (r >= 0 && off < MaxOffset && input[r] == input[ip] && input[r + 1] == input[ip + 1] && input[r + 2] == input[ip + 2])
			{
				int len = 3, max = Math.Min(MaxMatch, n - ip);
				while (len < max && input[r + len] == input[ip + len]) len++;
				op = Literals(input, anchor, ip, output, op);
				int l = len - 2;
				output[op++] = (byte)((Math.Min(l, 7) << 5) | (off >> 8));
				if (l >= 7) output[op++] = (byte)(l - 7);
				output[op++] = (byte)off;
				ip += len;
				anchor = ip;
			}
			else ip++;
		}
		op = Literals(input, anchor, n, output, op);
		Array.Resize(ref output, op);
		return output;
	}

	static int Literals(byte[] input, int from, int to, byte[] output, int op)
	{
		while (from < to)
		{
			int k = Math.Min(32, to - from);
			output[op++] = (byte)(k - 1);
			Buffer.BlockCopy(input, from, output, op, k);
			from += k;
			op += k;
		}
		return op;
	}

	public static byte[] Decompress(byte[] input)
	{
		var output = new byte[Math.Max(64, input.Length * 3)];
		int ip = 0, op = 0;
		while (ip < input.Length)
		{
			int c = input[ip++], len;
			if (c < 32)
			{
				len = c + 1;
				if (ip + len > input.Length) throw new ArgumentException("LZF data is truncated");
			}
			else len = (c >> 5 == 7 ? 7 + input[ip++] : c >> 5) + 2;
			if (op + len > output.Length) Array.Resize(ref output, Math.Max(output.Length * 2, op + len));
			if (c < 32) { Buffer.BlockCopy(input, ip, output, op, len); ip += len; op += len; continue; }
			int r = op - ((c & 31) << 8) - input[ip++] - 1;
			if (r < 0) throw new ArgumentException("LZF back reference before the start");
			while (len-- > 0) output[op++] = output[r++];
		}
		Array.Resize(ref output, op);
		return output;
	}
}
