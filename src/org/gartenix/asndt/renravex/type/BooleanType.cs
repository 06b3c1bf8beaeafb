using System.Collections.Generic;
using System.IO;
using org.gartenix.asndt.renravex.conv;
namespace org.gartenix.asndt.renravex.type
{
  /// <summary>Identifies the BOOLEAN type. Values are converted with a BooleanConverter; the runtime gives the 
  /// shared BooleanConverter instance as default converter.
  /// </summary> 
  public class BooleanType : AsnType
  {
    /// <summary>
    /// The type id, TYPE_ID_BOOLEAN, that picks this type's alternative of AsnType.TYPE; the
    /// universal tag, which MatchesTag accepts, is 1.
    /// </summary>
    override internal int GetTypeId()
    {
      return TYPE_ID_BOOLEAN;
    }

    override internal string GetTypeName()
    {
      return null;
    }

    override internal void EncodeValue(object value, Codec codec, AsnConverter converter)
    {
      codec.Encode(value, this, (BooleanConverter)converter);
    }

    override internal object DecodeValue(Codec codec, AsnConverter converter)
    {
      return codec.Decode(this, (BooleanConverter)converter);
    }

    /// <summary>
    /// The identifier a BOOLEAN value is encoded with, universal tag 1, whatever the value.
    /// </summary>
    override internal int GetEncodedTag(object value, AsnConverter converter)
    {
      return TAG_BOOLEAN;
    }

    override internal bool MatchesTag(int tag)
    {
      return tag == TAG_BOOLEAN;
    }

    /// <summary>
    /// Every BOOLEAN shares the single converter instance, so the dejavu map is not used.
    /// </summary>
    override internal AsnConverter CreateConverter(Dictionary<object, object> dejavu)
    {
      return BooleanConverter.INSTANCE;
    }

    override internal TextWriter PrintValue(TraceStack stack, object value, AsnConverter converter, int indent, bool trimNulls, TextWriter writer)
    {
      // The converter turns the stored object into a bool before it is written.
      bool bool_value = ((BooleanConverter)converter).toValue(value);

      writer.Write(bool_value);

      return writer;
    }

    public override string ToString()
    {
      return SecureResources.ResourceStrings.GetResourceString(1929539321 ^ 1929537237);
    }

    /// <summary>
    /// The shared instance is built once, in the static constructor.
    /// </summary>
    static  BooleanType()
    {
      BOOLEAN = new BooleanType();
    }

    /// <summary>Shared readonly "BOOLEAN" instance.</summary> 
    public static readonly BooleanType BOOLEAN;
  }
}
