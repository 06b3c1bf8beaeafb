/*
 * Shared base for SEQUENCE OF and SET OF types: it holds the size bounds, the extensibility flag
 * and the element name and type. Setting Lmax derives cached range statistics from Lmin and Lmax.
 * Encoding and decoding hand off to the codec with a ListConverter. CreateConverter, Equals and
 * PrintValue each delegate per element to componentType.
 */
using org.gartenix.asndt.renravex.conv;
using System.Collections.Generic;
using System.IO;

namespace org.gartenix.asndt.renravex.type
{

	// The superclass of SequenceOfType and SetOfType.

	public abstract class ListType : AsnType
	{
		public ListType() : base()
		{
		}

		public ListType(AsnType componentType) : this(null, componentType)
		{
		}

		public ListType(string componentName, AsnType componentType) : base()
		{
			this.componentName = componentName;
			this.componentType = componentType;
		}

		/// <summary>
		/// A null lmax means there is no upper size bound, and the Range fields are then left at
		/// their previous values.
		/// </summary>
		protected int lmin;
		protected int? lmax;
		protected bool extensible;
		protected string componentName;
		protected AsnType componentType;
		/// <summary>
		/// Cached from lmax - lmin + 1 each time Lmax is set with a non-null value, and not updated
		/// when only Lmin changes.
		/// </summary>
		internal int RangeOrder;
		internal int RangeBits;
		internal int RangeOctets;

		public int Lmin
		{

			get
			{
				return lmin;
			}
			set
			{
				lmin = value;
			}
		}

		public int? Lmax
		{

			get
			{
				return lmax;
			}
			set
			{
				this.lmax = value;
				if (lmax != null)
				{
					// The range counts both ends, so lmin 0 and lmax 3 give a range of 4.
					ulong range = (ulong)(lmax - lmin + 1);
					RangeOrder = IntegerUtils.orderOfDist(range);
					RangeBits = IntegerUtils.numOfBits(range);
					RangeOctets = IntegerUtils.numOfOcts(range);
				}
			}
		}

		public bool Extensible
		{

			get
			{
				return extensible;
			}
			set
			{
				extensible = value;
			}
		}

		public string ComponentName
		{

			get
			{
				return componentName;
			}
			set
			{
				componentName = value;
			}
		}

		public AsnType ComponentType
		{

			get
			{
				return componentType;
			}
			set
			{
				componentType = value;
			}
		}

		internal override void EncodeValue(object value, Codec codec, AsnConverter converter)
		{

			codec.Encode(value, this, (ListConverter)converter);
		}

		internal override object DecodeValue(Codec codec, AsnConverter converter)
		{

			return codec.Decode(this, (ListConverter)converter);
		}

		/// <summary>
		/// dejavu memoises one converter per type. The new converter is stored before recursing
		/// into componentType, so a type that refers back to itself reuses the converter already
		/// under construction instead of recursing forever.
		/// </summary>
		internal override AsnConverter CreateConverter(Dictionary<object, object> dejavu)
		{

			object existing;
			dejavu.TryGetValue(this, out existing);
			AsnConverter c = (AsnConverter)existing;
			if (c != null)
			{
				return c;
			}
			ListConverter lconv = new ListConverter<object>();
			dejavu[this] = lconv;
			lconv.ComponentConverter = componentType.CreateConverter(dejavu);
			return lconv;
		}

		/// <summary>
		/// Two values are equal if they are the same reference, or both non-null with equal sizes
		/// and each pair of elements equal under componentType at the same position. Element order
		/// therefore matters here even for SET OF.
		/// </summary>
		internal override bool Equals(TraceStack stack, object v1, object v2, AsnConverter c1, AsnConverter c2)
		{

			if (v1 == v2)
			{
				return true;
			}
			if (v1 == null || v2 == null)
			{
				return false;
			}
			ListConverter conv1 = (ListConverter)c1;
			ListConverter conv2 = (ListConverter)c2;
			AsnConverter compConv1 = conv1.ComponentConverter, compConv2 = conv2.ComponentConverter;
			int size = conv1.getSize(v1);
			int size2 = conv2.getSize(v2);
			if (size != size2)
			{
				return false;
			}
			for (int i = 0; i < size; i++)
			{
				object comp = conv1.getComponentObject(v1, i), comp2 = conv2.getComponentObject(v2, i);
				if (!componentType.Equals(stack, comp, comp2, compConv1, compConv2))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Components are gathered first so that dropping nulls when trimNulls is set still leaves
		/// commas right. For example, elements a, null, b with trimNulls print a and b with one
		/// comma between them. Without trimNulls, a null element prints as the NULL literal.
		/// </summary>
		internal override TextWriter PrintValue(TraceStack stack, object value, AsnConverter converter, int indent, bool trimNulls, TextWriter writer)
		{

			ListConverter conv = (ListConverter)converter;
			AsnConverter compConv = conv.ComponentConverter;
			writer.Write(ASNFormat.LEFT_BRACE);
			int componentIndent = indent + IndentStep;
			int size = conv.getSize(value);
			var components = new System.Collections.Generic.List<object>(size);
			for (int j = 0; j < size; j++)
			{
				object comp = conv.getComponentObject(value, j);
				if (comp != null || !trimNulls)
				{
					components.Add(comp);
				}
			}
			for (int j = 0; j < components.Count; j++)
			{
				object comp = components[j];
				WriteIndent(componentIndent, writer);
				if (comp != null)
				{
					componentType.PrintValue(stack, comp, compConv, componentIndent, trimNulls, writer);
				}
				else
				{
					writer.Write(ASNFormat.NULL);
				}
				if (j != components.Count - 1)
				{
					writer.Write(ASNFormat.COMMA);
				}
				writer.Write(ASNFormat.LINE_SEPARATOR);
			}
			WriteIndent(indent, writer);
			writer.Write(ASNFormat.RIGHT_BRACE);
			return writer;
		}
	}
}
