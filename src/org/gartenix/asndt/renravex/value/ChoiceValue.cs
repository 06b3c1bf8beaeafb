/*
 * Pairs the index of a chosen alternative with its value, and compares two of these by index and,
 * when both values are present, by value.
 */
namespace org.gartenix.asndt.renravex.value
{
	
	/// <summary> A representation of the Choice Type.
	/// 
	/// </summary>
	public class ChoiceValue
	{
		public int index;
		public string name;
		public object value;
		
		public ChoiceValue()
		{
		}
		
		public ChoiceValue(int index, object value)
		{
			this.index = index;
			this.value = value;
		}
		
		public void  set(int index, object value)
		{
			this.index = index;
			this.value = value;
		}
		
		public bool equals(object obj)
		{
			if (obj is ChoiceValue)
			{
				ChoiceValue choiceValue = (ChoiceValue) obj;
				
				if (index != choiceValue.index)
				{
					return false;
				}
				
				// A null value on either side matches any value with the same index, so (2, null)
				// equals (2, "x").
				if (value == null || choiceValue.value == null)
				{
					return true;
				}
				else
				{
					return value.Equals(choiceValue.value);
				}
			}
			
			return false;
		}
		
		public override string ToString()
		{
			return index + " : " + value;
		}
	}
}
