/*
 * Represents a CHOICE value as a ChoiceValue that pairs the chosen alternative's index with its
 * object. createAlternative builds the pair and the two getters read it back, so any value passed
 * to them must be a ChoiceValue or the cast throws InvalidCastException.
 */
using org.gartenix.asndt.renravex.conv;
using org.gartenix.asndt.renravex.value;
namespace App.Choices
{
    internal class DefaultChoiceConverter:ChoiceConverter
    {
        public DefaultChoiceConverter()
        {
        }

        public DefaultChoiceConverter(AsnConverter[] alternativeConverters) : base(alternativeConverters)
        {
        }


        public override object createAlternative(int index, object alternativeObject)
        {
            return new ChoiceValue(index, alternativeObject);
        }


        public override int getAlternativeIndex(object value)
        {
            return ((ChoiceValue) value).index;
        }


        public override object getAlternativeObject(object value)
        {
            return ((ChoiceValue) value).value;
        }
    }
}
