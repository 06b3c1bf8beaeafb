using System.Text;

namespace org.gartenix.asndt.renravex.type {

	public class ObjectDescriptorType:CharacterStringType
	{
		/// <summary>
		/// Shared single instance, created by the static constructor.
		/// </summary>
		public static readonly ObjectDescriptorType OBJECT_DESCRIPTOR;
		
		public ObjectDescriptorType():base(7)
		{
		}
		
		internal override int GetTag()
		{
			return 21;
		}
		
		internal override System.String GetTypeName()
		{
			return SecureResources.ResourceStrings.GetResourceString(- 2088700891 << 1 ^ 117569772);
		}
		
		/// <summary>
		/// Only tag 7 matches. This is the value passed to the base constructor, not the 21
		/// returned by GetTag, so the two numbers must be kept in step with their separate uses.
		/// </summary>
		internal override bool MatchesTag(int tag)
		{
			return tag == 7;
		}
		
		internal override void EncodeValue(System.Object value, Codec codec, org.gartenix.asndt.renravex.conv.AsnConverter converter)
		{
			codec.Encode(value, this, (org.gartenix.asndt.renravex.conv.StringConverter) converter);
		}
		
		internal override object DecodeValue(Codec codec, org.gartenix.asndt.renravex.conv.AsnConverter converter)
		{
			return codec.Decode(this, (org.gartenix.asndt.renravex.conv.StringConverter) converter);
		}

		public override string ToString()
		{
			return SecureResources.ResourceStrings.GetResourceString(485300228 << 4 ^ - 825126682);
		}
		
		static ObjectDescriptorType()
		{
			OBJECT_DESCRIPTOR = new ObjectDescriptorType();
		}
	}
	
	public class TeletexString:CharacterStringType
	{
		/// <summary>
		/// Shared single instance, created by the static constructor.
		/// </summary>
		public static readonly TeletexString TELETEX_STRING;
		
		public TeletexString():base(20)
		{
		}
		
		internal override int GetTag()
		{
			return 13;
		}
		
		internal override System.String GetTypeName()
		{
			return SecureResources.ResourceStrings.GetResourceString(1852072735 ^ 1852074613);
		}

		internal override void EncodeValue(System.Object value, Codec codec, org.gartenix.asndt.renravex.conv.AsnConverter converter)
		{
			codec.Encode(value, this, (org.gartenix.asndt.renravex.conv.StringConverter) converter);
		}

		internal override object DecodeValue(Codec codec, org.gartenix.asndt.renravex.conv.AsnConverter converter)
		{
			return codec.Decode(this, (org.gartenix.asndt.renravex.conv.StringConverter) converter);
		}

		public override string ToString()
		{
			return SecureResources.ResourceStrings.GetResourceString(unchecked(1754713634 + 583898076) ^ - 1956353900);
		}
		
		static TeletexString()
		{
			TELETEX_STRING = new TeletexString();
		}
	}
	
	public class UTF8String:CharacterStringType
	{
		/// <summary>
		/// Shared single instance, created by the static constructor.
		/// </summary>
		public static readonly UTF8String UTF8STRING;
		
		public UTF8String():base(12)
		{
		}
		
		internal override int GetTag()
		{
			return 19;
		}
		
		internal override System.String GetTypeName()
		{
			return SecureResources.ResourceStrings.GetResourceString(866829512 ^ 866832084);
		}
		
		/// <summary>
		/// If UTF-8 encoding throws, the text is written as UTF-16 instead, and a decoder expecting
		/// UTF-8 will then read different characters.
		/// </summary>
		internal override byte[] EncodeText(string value)
		{
			try
			{
				return System.Text.Encoding.UTF8.GetBytes(value);
			}
			catch (System.Exception)
			{
				return System.Text.Encoding.Unicode.GetBytes(value);
			}
		}
		
		/// <summary>
		/// If UTF-8 decoding throws, the bytes are read as UTF-16. GetString with a zero length
		/// returns an empty string.
		/// </summary>
		internal override System.String DecodeText(byte[] content, int offset, int length)
		{
			try
			{
				return System.Text.Encoding.UTF8.GetString(content, offset, length);
			}
			catch (System.Exception)
			{
				return System.Text.Encoding.Unicode.GetString(content, offset, length);
			}
		}

		internal override void EncodeValue(System.Object value, Codec codec, org.gartenix.asndt.renravex.conv.AsnConverter converter)
		{
			codec.Encode(value, this, (org.gartenix.asndt.renravex.conv.StringConverter) converter);
		}

		internal override object DecodeValue(Codec codec, org.gartenix.asndt.renravex.conv.AsnConverter converter)
		{
			return codec.Decode(this, (org.gartenix.asndt.renravex.conv.StringConverter) converter);
		}

		public override string ToString()
		{
			return SecureResources.ResourceStrings.GetResourceString(868537117 >> 3 ^ 108564607);
		}
		
		static UTF8String()
		{
			UTF8STRING = new UTF8String();
		}
	}
	
	public class VideotexString:CharacterStringType
	{
		/// <summary>
		/// Shared single instance, created by the static constructor.
		/// </summary>
		public static readonly VideotexString VIDEOTEX_STRING;
		
		public VideotexString():base(21)
		{
		}
		
		internal override int GetTag()
		{
			return 14;
		}
		
		internal override System.String GetTypeName()
		{
			return SecureResources.ResourceStrings.GetResourceString(- 1796099904 ^ 261098770 ^ - 1688095654);
		}
		
		internal override void EncodeValue(System.Object value, Codec codec, org.gartenix.asndt.renravex.conv.AsnConverter converter)
		{
			codec.Encode(value, this, (org.gartenix.asndt.renravex.conv.StringConverter) converter);
		}
		
		internal override object DecodeValue(Codec codec, org.gartenix.asndt.renravex.conv.AsnConverter converter)
		{
			return codec.Decode(this, (org.gartenix.asndt.renravex.conv.StringConverter) converter);
		}

		public override string ToString()
		{
			return SecureResources.ResourceStrings.GetResourceString(893913376 >> 5 ^ 27937217);
		}
		
		static VideotexString()
		{
			VIDEOTEX_STRING = new VideotexString();
		}
	}
}
