namespace org.gartenix.asndt.renravex.type {

	public class ObjectDescriptorType:CharacterStringType
	{
		/// <summary>
		/// Shared single instance, created by the static constructor.
		/// </summary>
		public static readonly ObjectDescriptorType OBJECT_DESCRIPTOR;
		
		public ObjectDescriptorType():base(TAG_OBJECT_DESCRIPTOR)
		{
		}
		
		internal override int GetTypeId()
		{
			return TYPE_ID_OBJECTDESCRIPTOR;
		}
		
		internal override System.String GetTypeName()
		{
			return SecureResources.ResourceStrings.GetResourceString(- 2088700891 << 1 ^ 117569772);
		}
		
		/// <summary>
		/// Only tag 7 matches. This is the value passed to the base constructor, not the 21
		/// returned by GetTypeId, so the two numbers must be kept in step with their separate uses.
		/// </summary>
		internal override bool MatchesTag(int tag)
		{
			return tag == TAG_OBJECT_DESCRIPTOR;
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
}
