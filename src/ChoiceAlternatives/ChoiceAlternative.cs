/*
 * Holds one named alternative of a choice type, pairing a name with the AsnType that describes its
 * values.
 */
using System;
using org.gartenix.asndt.renravex.conv;
using org.gartenix.asndt.renravex.type;

namespace ChoiceAlternatives
{
	internal class ChoiceAlternative
	{
		public string Name;
		public org.gartenix.asndt.renravex.type.AsnType Type;
		
		public ChoiceAlternative()
		{
		}

		public ChoiceAlternative(System.String name, org.gartenix.asndt.renravex.type.AsnType type)
		{
			Name = name;
			Type = type;
		}
		
		public override System.String ToString()
		{
			// String concatenation turns a null Name or Type into empty text, so an alternative
			// that is only partly filled still prints without throwing.
			return Name + SecureResources.ResourceStrings.GetResourceString(- 192388876 ^ - 192388580) + Type;
		}
	}
}
