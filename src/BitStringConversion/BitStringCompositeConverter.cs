/*
 * Adapts BitStringType to the composite-converter scheme: createObject makes an empty instance,
 * and component slots 0 to 3 are read or written by index, as in the table below. Named numbers
 * travel as a List<NamedNumber> outside the type and as an array inside it. Slot 0 must be set
 * before slot 1, because the UpperBound setter derives its size fields from the lower bound
 * already stored.
 */
namespace BitStringConversion {

	using System.Collections.Generic;
	using CompositeConverter = org.gartenix.asndt.renravex.conv.CompositeConverter;
	using BitStringType = org.gartenix.asndt.renravex.type.BitStringType;
	using NamedNumber = org.gartenix.asndt.renravex.type.NamedNumber;

    // 0 - LOWER_BOUND : INT
    // 1 - UPPER_BOUND : INT/NO_CLASS
    // 2 - EXTENSIBLE : BOOLEAN
    // 3 - NAMED_NUMBERS : NamedNumber[] OF NamedNumber
    internal class BitStringCompositeConverter : CompositeConverter {
        public override object createObject() {
            return new BitStringType();
        }

        public override object getComponentObject(object component, int index) {
            BitStringType targetComponent = (BitStringType) component;
            switch (index) {
            case 0:
                return targetComponent.LowerBound;
            case 1:
                return targetComponent.UpperBound;
            case 2:
                return targetComponent.IsExtensible;
            case 3:
                NamedNumber[] namedNumbers = targetComponent.NamedNumbers;
                if (namedNumbers == null)
                    return null;
                // The entries go into a new list, so adding to or removing from the returned list
                // does not change the type's array; a null array stays null.
                return new List<NamedNumber>(namedNumbers);
            default:
                return null;
            }
        }

        public override void setComponentObject(object component, int index, object value) {
            BitStringType targetComponent = (BitStringType) component;
            switch (index) {
            case 0:
                targetComponent.LowerBound = (int) value;
                break;
            case 1:
                // Unboxes to int; setting the upper bound also recomputes ValueOrder, numOfBits,
                // numOfOcts and IsFixedSize.
                targetComponent.UpperBound = (int) value;
                break;
            case 2:
                targetComponent.IsExtensible = (bool) value;
                break;
            case 3:
                List<NamedNumber> namedNumbers = (List<NamedNumber>) value;
                targetComponent.NamedNumbers = namedNumbers.ToArray();
                break;
            default:
                break;
            }
        }
    }
}
