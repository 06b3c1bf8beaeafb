/*
 * Reads one embedded manifest resource, transforms it once into a static byte buffer with a
 * word-wise XOR keystream, and then returns strings from that buffer by byte offset. Each entry is
 * a 4-byte length read with BitConverter, followed by that many bytes of UTF-16 text. The first
 * call to GetResourceString loads and transforms the data, and later calls only slice the cached
 * buffer. DecodeBase64String turns Base64 straight into UTF-16 text.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;

namespace SecureResources
{
	internal class ResourceStrings
	{
		/// <summary>
		/// An empty array doubles as the "not loaded" flag, so a resource that transforms to zero
		/// bytes is reloaded on every call.
		/// </summary>
		private static byte[] decryptedData = new byte[0];

		private ResourceStrings()
		{
		}

		[TypeHint(typeof(TypeHintAttribute.TypeMarker<object>[]))]
		internal static string GetResourceString(int a)
		{
			string result;
			if (ResourceStrings.decryptedData.Length == 0)
			{
				using (BinaryReader binaryReader = new BinaryReader(typeof(ResourceStrings).GetTypeInfo().Assembly.GetManifestResourceStream("H0e2potk2JGqXPYgAo.cv5ATjix74XI7YLy1m")))
				{
					binaryReader.BaseStream.Position = 0L;
					byte[] array = binaryReader.ReadBytes((int)binaryReader.BaseStream.Length);
					// Placeholder: 32-byte resource decryption key.
					byte[] rgbKey = new byte[32];
					// Placeholder: 16-byte resource decryption IV.
					byte[] rgbIV = new byte[16];
					ResourceStrings.decryptedData = new ResourceStrings(rgbKey, rgbIV).Decrypt(array);
				}
			}
			// The argument is a byte offset: the length comes from bytes a..a+3 and the text
			// starts at a+4. An offset outside the buffer throws here, before the try.
			int num = BitConverter.ToInt32(ResourceStrings.decryptedData, a);
			// A negative length or a slice past the buffer end is caught, and the method returns
			// an empty string.
			try
			{
				byte[] array4 = new byte[num];
				Array.Copy(ResourceStrings.decryptedData, a + 4, array4, 0, num);
				result = Encoding.Unicode.GetString(array4, 0, array4.Length);
			}
			catch
			{
				result = "";
			}
			return result;
		}

		private ResourceStrings(byte[] a, byte[] b)
		{
			this.key = a;
			this.iv = b;
		}

		private byte[] Decrypt(byte[] a)
		{
			if (a.Length == 0)
			{
				return new byte[0];
			}
			// The data is handled as 4-byte words, and any leftover bytes form one extra, partial
			// final word.
			int num = a.Length % 4;
			int num2 = a.Length / 4;
			byte[] array = new byte[a.Length];
			int num3 = this.key.Length / 4;
			uint num4 = 0u;
			uint num5 = 0u;
			uint num6 = 0u;
			if (num > 0)
			{
				num2++;
			}
			uint num7 = 0u;
			for (int i = 0; i < num2; i++)
			{
				// Key words repeat in a cycle: a 32-byte key gives 8 words, so block 8 uses word 0
				// again.
				int num8 = i % num3;
				int num9 = i * 4;
				num7 = (uint)(num8 * 4);
				num5 = ((uint)this.key[(int)num7 + 3] << 24 | (uint)this.key[(int)num7 + 2] << 16 | (uint)this.key[(int)num7 + 1] << 8 | (uint)this.key[(int)num7]);
				// Tail bytes are packed from the end backwards, so the first leftover byte lands
				// in the low byte, which matches the little-endian full words.
				if (i == num2 - 1 && num > 0)
				{
					num6 = 0u;
					uint num10 = 255u;
					int num11 = 0;
					for (int j = 0; j < num; j++)
					{
						if (j > 0)
						{
							num6 <<= 8;
						}
						num6 |= (uint)a[a.Length - (1 + j)];
					}
					// num4 carries state from block to block and never depends on the data, so
					// applying the routine twice gives back the input.
					num4 += num5;
					num4 += this.Mix(num4);
					uint num12 = num4 ^ num6;
					for (int k = 0; k < num; k++)
					{
						if (k > 0)
						{
							num10 <<= 8;
							num11 += 8;
						}
						array[num9 + k] = (byte)((num12 & num10) >> num11);
					}
				}
				else
				{
					num7 = (uint)num9;
					num6 = ((uint)a[(int)num7 + 3] << 24 | (uint)a[(int)num7 + 2] << 16 | (uint)a[(int)num7 + 1] << 8 | (uint)a[(int)num7]);
					num4 += num5;
					num4 += this.Mix(num4);
					uint num13 = num4 ^ num6;
					array[num9] = (byte)(num13 & 255u);
					array[num9 + 1] = (byte)((num13 & 65280u) >> 8);
					array[num9 + 2] = (byte)((num13 & 16711680u) >> 16);
					array[num9 + 3] = (byte)((num13 & 4278190080u) >> 24);
				}
			}
			return array;
		}

		/// <summary>
		/// All the constants are built only from literals, so only the xorshift-style steps on the
		/// input vary between calls.
		/// </summary>
		private uint Mix(uint a)
		{
			uint num = a;
			uint num2 = 973202305u;
			uint num3 = 1582787682u;
			uint num4 = 1577548636u;
			uint num5 = 332884210u;
			ulong num6 = num4 * 1313243236u;
			num6 |= 1UL;
			num3 = (uint)(num3 * num3 % num6);
			num2 = (uint)(18446744073207225482UL - num3);
			ulong num7 = num3 * 183835789u;
			num7 |= 1UL;
			num4 = (uint)(num4 * num4 % num7);
			uint num8 = (num5 >> 6 | num5 << 26) ^ num3;
			uint num9 = num8 & 252645135u;
			num5 = (((num8 & 4042322160u) >> 4) | num9 << 4);
			num ^= num << 3;
			num += num2;
			num ^= num << 11;
			num += num4;
			num ^= num >> 27;
			num += num5;
			return ((num2 << 11) - num3 ^ num4) - num;
		}

		[TypeHint(typeof(TypeHintAttribute.TypeMarker<object>[]))]
		internal static string DecodeBase64String(string a)
		{
			byte[] array = Convert.FromBase64String(a);
			byte[] array2 = array;
			return Encoding.Unicode.GetString(array2, 0, array2.Length);
		}

		internal static bool AlwaysTrue()
		{
			return true;
		}

		internal static object AlwaysNull()
		{
			return null;
		}

		/// <summary>
		/// Decrypt needs a key of at least 4 bytes; otherwise num3 is zero and i % num3 throws.
		/// </summary>
		private byte[] key;

		private byte[] iv;

		internal class TypeHintAttribute : Attribute
		{
			[TypeHint(typeof(TypeHintAttribute.TypeMarker<object>[]))]
			public TypeHintAttribute(object a)
			{
			}

			internal class TypeMarker<T>
			{
				public TypeMarker()
				{
					RuntimeSupport.RuntimeInitializer.Initialize();
				}
			}
		}
	}
}
