/*
 * Maps the size and alphabet constraints of any KnownMultiplierString to indexed components 0 to
 * 3, as listed below. Subclasses only supply createObject to choose the concrete string type. Slot
 * 0 must be written before slot 1, since setting UpperBound derives the size fields from the
 * stored lower bound.
 */
using org.gartenix.asndt.renravex.conv;
using org.gartenix.asndt.renravex.type;
using System.Collections.Generic;
using System.Linq;

namespace FactoryBase
{
    // 0 - LOWER_BOUND : INT
    // 1 - UPPER_BOUND : INT/NO_CLASS
    // 2 - EXTENSIBLE : BOOLEAN
    // 3 - PERMITTED_ALPHABETS : INT[] OF INT
    internal abstract class KnownMultiplierStringConverter : CompositeConverter
    {
        public override object getComponentObject(object component, int index)
        {
            KnownMultiplierString targetComponent = (KnownMultiplierString)component;
            switch (index)
            {
                case 0:
                    return targetComponent.LowerBound;
                case 1:
                    return targetComponent.UpperBound;
                case 2:
                    return targetComponent.IsExtensible;
                case 3:
                    int[] permittedAlphabets = targetComponent.Values;
                    // This is a reference comparison: when Values is the very array GetValues
                    // returns for the type, slot 3 reads as null. For BMPString, GetValues returns
                    // null, so an unset alphabet also ends here.
                    if (permittedAlphabets == targetComponent.GetValues())
                        return null;
                    if (permittedAlphabets == null)
                        return null;
                    return new List<int>(permittedAlphabets);
                default:
                    return null;
            }
        }

        public override void setComponentObject(object component, int index, object value)
        {
            KnownMultiplierString targetComponent = (KnownMultiplierString)component;
            switch (index)
            {
                case 0:
                    targetComponent.LowerBound = (int)value;
                    break;
                case 1:
                    targetComponent.UpperBound = (int)value;
                    break;
                case 2:
                    targetComponent.IsExtensible = (bool)value;
                    break;
                case 3:
                    List<int> permittedAlphabets = (List<int>)value;
                    // Assigning Values rebuilds the value-to-index and index-to-value maps and the
                    // index bit counts from the new array.
                    targetComponent.Values = permittedAlphabets.ToArray();
                    break;
                default:
                    break;
            }
        }
    }
}
