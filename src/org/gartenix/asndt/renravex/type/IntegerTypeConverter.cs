/*
 * Converts an IntegerType's value range and extensibility through three indexed components: lower
 * bound, upper bound and extensible flag. Both bounds use the BigInteger converter, so limits are
 * not capped at a machine integer size. Bounds keep null through the round trip, while the flag
 * must be present.
 */
using org.gartenix.asndt.renravex.conv;
using System.Numerics;

namespace org.gartenix.asndt.renravex.type {
	
	internal class IntegerTypeConverter : CompositeConverter {
		
		private const int bminIndex = 0, bmaxIndex = 1, extensibleIndex = 2;
		
		/// <summary>
		/// The converter order is BigInteger, BigInteger, Boolean, matching bminIndex, bmaxIndex
		/// and extensibleIndex.
		/// </summary>
		public IntegerTypeConverter () :  base (
			BigIntegerConverter.INSTANCE,
			BigIntegerConverter.INSTANCE,
			BooleanConverter.INSTANCE) {}
		
		public override object createObject () {
			return new IntegerType ();
		}

		public override object getComponentObject (object value, int index) {
			IntegerType integer = (IntegerType)value;
			switch (index) {
			case bminIndex:
				// The bound is returned as stored, including null for an unbounded side.
				return integer.Bmin;
			case bmaxIndex:
				return integer.Bmax;
			case extensibleIndex:
				return integer.Extensible;
			default:
				return null;
			}
		}

		public override void setComponentObject (object value, int index, object componentObject) {
			IntegerType integerType = (IntegerType)value;
			switch (index) {
			case bminIndex:
				// A null bound leaves that side unbounded.
				integerType.Bmin = (BigInteger?)componentObject;
				break;
			case bmaxIndex:
				// The upper bound follows the same null rule as the lower bound.
				integerType.Bmax = (BigInteger?)componentObject;
				break;
			case extensibleIndex:
				// Unlike the bounds, a null extensible flag throws from .Value.
				integerType.Extensible = ((bool?)componentObject).Value;
				break;
			}
		}
	}
}
