using org.gartenix.asndt.renravex.conv;
namespace org.gartenix.asndt.renravex.type
{

  /// <summary>Using to mark structure type and value pairs instance.  </summary>
  public class AsnTriplet
  {

    /// <summary>
    /// Fields are public and mutable; one value, its type and its converter are held as one entry
    /// of the trace.
    /// </summary>
    public object value;
    public AsnType type;
    public AsnConverter converter;

    public AsnTriplet(object value, AsnType type, AsnConverter converter):base()
    {
      this.value = value;
      this.type = type;
      this.converter = converter;
    }
  }
}
