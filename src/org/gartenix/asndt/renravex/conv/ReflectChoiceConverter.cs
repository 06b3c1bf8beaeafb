/*
 * Maps a class-based choice type onto the choice converter operations by reflection. The
 * constructor collects each field marked AlternativeField and sorts them by the attribute's
 * number. For each sorted field it then looks up a public method named CreateAlternative plus the
 * capitalized field name, taking the field's type. The two lists share positions, so index i names
 * the same alternative in both. Reading a value goes through the AlternativeIndex field and the
 * matching alternative field. Building a value calls the factory at the given index.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using org.gartenix.asndt.renravex.error;
using org.gartenix.asndt.renravex.conv.attribute;

namespace org.gartenix.asndt.renravex.conv
{

    public class ReflectChoiceConverter : ChoiceConverter
    {

        private Type objectType;

        private List<FieldInfo> alternativeFields;

        private List<MethodInfo> alternativeFactoryMethods;

        private FieldInfo alternativeIndexField;

        public ReflectChoiceConverter(Type objectType)
        {
            this.objectType = objectType;
            // AlternativeIndex holds the chosen alternative's position in the sorted list, and
            // getAlternativeObject treats -1 as no alternative set.
            alternativeIndexField = objectType.GetRuntimeField("AlternativeIndex");
            var fields = objectType.GetRuntimeFields();
            alternativeFields = new List<FieldInfo>();
            foreach (FieldInfo fieldInfo in fields)
            {
                if (fieldInfo.IsDefined(typeof(AlternativeField), false))
                {
                    alternativeFields.Add(fieldInfo);
                }
            }
            // Sorting by the attribute number rather than declaration order makes list positions
            // follow the numbers: fields marked 3, 1 and 2 land at indices 2, 0 and 1.
            alternativeFields.Sort((x,y) =>
            {   AlternativeField xa = (AlternativeField)x.GetCustomAttribute(typeof(AlternativeField));
                AlternativeField ya = (AlternativeField)y.GetCustomAttribute(typeof(AlternativeField));
                return xa.Value.CompareTo(ya.Value);
            });
            alternativeFactoryMethods = new List<MethodInfo>();
            foreach (FieldInfo alternativeField in alternativeFields)
            {
                Type alternativeType = alternativeField.FieldType;
                // A field of type int? is matched against a factory taking plain int, so the
                // lookup uses the underlying type.
                if(IsNullable(alternativeType))
                {
                    alternativeType = Nullable.GetUnderlyingType(alternativeType);
                }
                // For a field named value this looks up CreateAlternativeValue.
                String methodName = "CreateAlternative" + Capitalize(alternativeField.Name);
                var alternativeFactoryMethod = objectType.GetRuntimeMethod(methodName, new Type[] { alternativeType });
                alternativeFactoryMethods.Add(alternativeFactoryMethod);
            }

        }

        public override object createAlternative(int index, object alternativeObject)
        {
            try
            {
               // A null target calls the factory as a static method. Any failure, including an
               // index outside the list, is rethrown as AsnRuntimeException naming the type.
               return alternativeFactoryMethods[index].Invoke(null, new object[] { alternativeObject });
            
            }
            catch (Exception e)
            {
                throw new AsnRuntimeException("Failed create alternative value for type" + objectType.Name, e);
            }
        }

        public override int getAlternativeIndex(object value)
        {
            return (int)alternativeIndexField.GetValue(value);
        }

        public override object getAlternativeObject(object value)
        {
			int alternativeIndex = getAlternativeIndex(value);
			// Returning null here keeps -1 from being used as a list index.
			if (alternativeIndex == -1)
			{
				return null;
			}
			FieldInfo alternativeField = alternativeFields[alternativeIndex];
		    try
		    {
                return alternativeField.GetValue(value);
            }
            catch (Exception e)
            {
                throw new AsnRuntimeException("Failed get alternative value for field" + alternativeField.Name, e);
            }
		}

        /// <summary>
        /// Only the first character is upper-cased, so "fooBar" becomes "FooBar"; null or empty
        /// input yields an empty string.
        /// </summary>
        public static string Capitalize(string s)
        {
            if (string.IsNullOrEmpty(s))
                return string.Empty;
            return Char.ToUpper(s[0]) + s.Substring(1);
        }

        /// <summary>
        /// True only for Nullable&lt;T&gt; types such as int?; reference types and plain value
        /// types give false.
        /// </summary>
        public static bool IsNullable(Type type)
        {
            return Nullable.GetUnderlyingType(type) != null;
        }
    }
}
