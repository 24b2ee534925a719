/*
 * The Tiny Encryption Algorithm (64-bit blocks, 128-bit key, 32 rounds) over UTF-8 text, used for
 * the values PlayerData keeps in PlayerPrefs. The key is the key string's UTF-8 bytes, cut or
 * padded with zeros to 16. The text is padded to whole blocks (PKCS#7) and the cipher written as
 * Base64, so it stays printable. Text that is not such a cipher, or was made under another key,
 * decrypts to an empty string, which PlayerData's parsers turn into their defaults.
 */
using System;
using System.Text;

public class TEA {
	private const uint Delta = 0x9E3779B9;

	public string Encrypt (string data, string key) {
		byte[] plain = Encoding.UTF8.GetBytes(data);
		int pad = 8 - plain.Length % 8;
		byte[] buffer = new byte[plain.Length + pad];
		Array.Copy(plain, buffer, plain.Length);
		for (int i = plain.Length; i < buffer.Length; i++)
			buffer[i] = (byte)pad;

		uint[] k = makeKey(key);
		for (int i = 0; i < buffer.Length; i += 8)
			encipher(buffer, i, k);
		return Convert.ToBase64String(buffer);
	}

	public string Decrypt (string data, string key) {
		byte[] buffer;
		try {
			buffer = Convert.FromBase64String(data);
		} catch (FormatException) {
			return string.Empty;
		}
		if (buffer.Length == 0 || buffer.Length % 8 != 0)
			return string.Empty;

		uint[] k = makeKey(key);
		for (int i = 0; i < buffer.Length; i += 8)
			decipher(buffer, i, k);

		// A wrong key leaves noise where the padding was.
		int pad = buffer[buffer.Length - 1];
		if (pad < 1 || pad > 8)
			return string.Empty;
		for (int i = buffer.Length - pad; i < buffer.Length; i++) {
			if (buffer[i] != pad)
				return string.Empty;
		}
		return Encoding.UTF8.GetString(buffer, 0, buffer.Length - pad);
	}

	private static uint[] makeKey (string key) {
		byte[] bytes = new byte[16];
		byte[] keyBytes = Encoding.UTF8.GetBytes(key);
		Array.Copy(keyBytes, bytes, Math.Min(keyBytes.Length, 16));
		return new uint[] { read(bytes, 0), read(bytes, 4), read(bytes, 8), read(bytes, 12) };
	}

	private static void encipher (byte[] b, int offset, uint[] k) {
		uint v0 = read(b, offset), v1 = read(b, offset + 4), sum = 0;
		for (int round = 0; round < 32; round++) {
			sum += Delta;
			v0 += ((v1 << 4) + k[0]) ^ (v1 + sum) ^ ((v1 >> 5) + k[1]);
			v1 += ((v0 << 4) + k[2]) ^ (v0 + sum) ^ ((v0 >> 5) + k[3]);
		}
		write(b, offset, v0);
		write(b, offset + 4, v1);
	}

	private static void decipher (byte[] b, int offset, uint[] k) {
		uint v0 = read(b, offset), v1 = read(b, offset + 4), sum = 0xC6EF3720;	// Delta * 32
		for (int round = 0; round < 32; round++) {
			v1 -= ((v0 << 4) + k[2]) ^ (v0 + sum) ^ ((v0 >> 5) + k[3]);
			v0 -= ((v1 << 4) + k[0]) ^ (v1 + sum) ^ ((v1 >> 5) + k[1]);
			sum -= Delta;
		}
		write(b, offset, v0);
		write(b, offset + 4, v1);
	}

	private static uint read (byte[] b, int i) {
		return (uint)(b[i] << 24 | b[i + 1] << 16 | b[i + 2] << 8 | b[i + 3]);
	}

	private static void write (byte[] b, int i, uint v) {
		b[i] = (byte)(v >> 24);
		b[i + 1] = (byte)(v >> 16);
		b[i + 2] = (byte)(v >> 8);
		b[i + 3] = (byte)v;
	}
}
