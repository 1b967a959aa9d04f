/*
 * CRC-32 checksums (IEEE polynomial) of saved values, written as eight hex digits beside a value so that an edited
 * save can be told apart. A number is checked in its invariant text form, so the sum is the same on every run.
 */
using System;
using System.Globalization;
using System.Text;

public static class CRC32
{
	private static readonly uint[] table = MakeTable();

	private static uint[] MakeTable()
	{
		uint[] t = new uint[256];
		for (uint i = 0; i < 256; i++)
		{
			uint c = i;
			for (int k = 0; k < 8; k++)
			{
				c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
			}
			t[i] = c;
		}
		return t;
	}

	public static string Secure(string data)
	{
		uint crc = 0xFFFFFFFFu;
		foreach (byte b in Encoding.UTF8.GetBytes(data))
		{
			crc = table[(crc ^ b) & 0xFF] ^ (crc >> 8);
		}
		return (crc ^ 0xFFFFFFFFu).ToString("x8");
	}

	public static string Secure(int value) { return Secure(value.ToString(CultureInfo.InvariantCulture)); }
	public static string Secure(long value) { return Secure(value.ToString(CultureInfo.InvariantCulture)); }
	public static string Secure(float value) { return Secure(value.ToString("R", CultureInfo.InvariantCulture)); }
	public static string Secure(double value) { return Secure(value.ToString("R", CultureInfo.InvariantCulture)); }

	public static bool IsValidData(string data, string crc) { return Secure(data) == crc; }
	public static bool IsValidData(int value, string crc) { return Secure(value) == crc; }
	public static bool IsValidData(long value, string crc) { return Secure(value) == crc; }
	public static bool IsValidData(float value, string crc) { return Secure(value) == crc; }
	public static bool IsValidData(double value, string crc) { return Secure(value) == crc; }
}
