/*
 * Exposes the three settable parts of an IntegerType by position for a generic composite
 * converter: index 0 is the lower bound, 1 the upper bound and 2 the extensibility flag. Any other
 * index reads as null and is ignored on write.
 */
using System;
using org.gartenix.asndt.renravex.conv;
using org.gartenix.asndt.renravex.error;
namespace ComponentConverters {
    internal class IntegerTypeComponentConverter : CompositeConverter {
        public override Object createObject() {
            return new org.gartenix.asndt.renravex.type.IntegerType();
        }
        public override Object getComponentObject(Object parent, int index) {
            org.gartenix.asndt.renravex.type.IntegerType integerType = (org.gartenix.asndt.renravex.type.IntegerType)parent;
            switch (index) {
            case 0:
                return integerType.Bmin;
            case 1:
                return integerType.Bmax;
            case 2:
                return integerType.Extensible;
            default:
                return null;
            }
        }
        /// <summary>
        /// Values are unboxed directly, so v must be a boxed BigInteger or bool that matches the
        /// index. Order matters: Bmax derives range data only when Bmin is already set, and a later
        /// true Extensible resets tagIndex.
        /// </summary>
        public override void setComponentObject(Object parent, int index, Object v) {
            org.gartenix.asndt.renravex.type.IntegerType integerType = (org.gartenix.asndt.renravex.type.IntegerType)parent;
            switch (index) {

            case 0:
                integerType.Bmin = (System.Numerics.BigInteger)v;
                break;
            case 1:
                integerType.Bmax = (System.Numerics.BigInteger)v;
                break;
            case 2:
                integerType.Extensible = (bool)v;
                break;
            default:
                break;
            }
        }
    }
}
