/*
 * Lets the composite converter build and read ChoiceAlternative objects. createObject starts from
 * an empty alternative, and component index 0 maps to Name while index 1 maps to Type.
 */
using System;
using ChoiceAlternatives;
using org.gartenix.asndt.renravex.conv;

namespace ChoiceConverters
{
	internal class ChoiceAlternativeConverter:org.gartenix.asndt.renravex.conv.CompositeConverter
	{		
		internal ChoiceAlternativeConverter(org.gartenix.asndt.renravex.conv.AsnConverter[] componentConverters):base(componentConverters)
		{
		}
		
		public override System.Object createObject()
		{
			return new ChoiceAlternative();
		}
		
		public override System.Object getComponentObject(System.Object obj, int index)
		{
			ChoiceAlternative alternative = (ChoiceAlternative) obj;
			// Indices other than 0 and 1 yield null, and this numbering must stay in step with
			// setComponentObject below.
			switch (index)
			{
				
				case 0: 
					return alternative.Name;
				
				case 1: 
					return alternative.Type;
				
				default: 
					return null;
				
			}
		}
		
		public override void  setComponentObject(System.Object obj, int index, System.Object value)
		{
			ChoiceAlternative alternative = (ChoiceAlternative) obj;
			// Other indices leave the object unchanged, and a value of the wrong type throws
			// InvalidCastException at the cast.
			switch (index)
			{
				
				case 0: 
					alternative.Name = (System.String) value; 
					return ;
				
				case 1: 
					alternative.Type = (org.gartenix.asndt.renravex.type.AsnType) value; 
					return ;
				}
		}
	}
}
