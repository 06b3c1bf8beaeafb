/*
 * Maps a BitStringType to four indexed components: lower length bound, upper length bound,
 * extensible flag and named bits. Each index is paired with the converter at the same position in
 * the base constructor call. getComponentObject reads one field by index, and setComponentObject
 * writes the matching field back. Named bits travel as a List copy of the array, and a null array
 * stays null in both directions.
 */
using System.Collections.Generic;
using org.gartenix.asndt.renravex.conv;
namespace org.gartenix.asndt.renravex.type {
	internal class BitStringTypeConverter : CompositeConverter {
		
		/// <summary>
		/// These positions follow the converter order passed to base below: integer, integer,
		/// boolean, named numbers.
		/// </summary>
		const int lminIndex = 0, lmaxIndex = 1, extensibleIndex = 2, namedBitsIndex = 3;
		
		internal BitStringTypeConverter () : base (
			IntegerConverter.INSTANCE,
			IntegerConverter.INSTANCE,
			BooleanConverter.INSTANCE,
			NamedNumberConverter.NamedNumbersConverter) {}
		
		public override object createObject () {
			return new BitStringType ();
		}

		public override object getComponentObject (object value, int index) {
			BitStringType bt = (BitStringType)value;
			switch (index) {
			case lminIndex:
				return bt.Lmin;
			case lmaxIndex:
				return bt.Lmax;
			case extensibleIndex:
				return bt.Extensible;
			case namedBitsIndex:
				NamedNumber[] namedBits = bt.NamedBits;
				// Copying into a new List means edits to the returned list do not reach the
				// BitStringType's array.
				return (namedBits == null) ? null
				                            : new List<NamedNumber> (namedBits);
			default:
				return null;
			}
		}

		public override void setComponentObject (object value, int index, object componentObject) {
			BitStringType AObitstring = (BitStringType)value;
			switch (index) {
			case lminIndex:
				// Casting a null component to int? gives null, so .Value throws
				// InvalidOperationException rather than storing a default.
				AObitstring.Lmin = ((int?)componentObject).Value;
				break;
			case lmaxIndex:
				AObitstring.Lmax = ((int?)componentObject).Value;
				break;
			case extensibleIndex:
				AObitstring.Extensible = ((bool?)componentObject).Value;
				break;
			case namedBitsIndex:
				List<NamedNumber> namedNumbers = (List<NamedNumber>)componentObject;
				// ToArray makes a fresh array, so later changes to the incoming list do not affect
				// the stored named bits.
				AObitstring.NamedBits = (namedNumbers == null) ? null : namedNumbers.ToArray ();
				break;
			}
		}
	}
}
