using System;
using org.gartenix.asndt.renravex.conv;
using org.gartenix.asndt.renravex.error;
namespace ComponentConverters {
    /// <summary>
    /// Maps component index 0, 1, 2 to Bmin, Bmax and Extensible when building or reading an
    /// IntegerType.
    /// </summary>
    internal class IntegerTypeComponentConverter : CompositeConverter {
        public override Object createObject() {
            org.gartenix.asndt.renravex.type.IntegerType obj = new org.gartenix.asndt.renravex.type.IntegerType();
            return obj;
        }
        public override Object getComponentObject(Object parent, int c_index) {
            org.gartenix.asndt.renravex.type.IntegerType obj = (org.gartenix.asndt.renravex.type.IntegerType)parent;
            switch (c_index) {
            case 0:
                return obj.Bmin;
            case 1:
                return obj.Bmax;
            case 2:
                return obj.Extensible;
            default:
                return null;
            }
        }
        public override void setComponentObject(Object parent, int c_index, Object v) {
            org.gartenix.asndt.renravex.type.IntegerType obj = (org.gartenix.asndt.renravex.type.IntegerType)parent;
            switch (c_index) {

            // Components must be set in index order so Bmin is present when Bmax triggers the
            // range calculation. A null v throws on the unboxing cast.
            case 0:
                obj.Bmin = (System.Numerics.BigInteger)v;
                break;
            case 1:
                obj.Bmax = (System.Numerics.BigInteger)v;
                break;
            case 2:
                obj.Extensible = (bool)v;
                break;
            default:
                break;
            }
        }
    }
}
