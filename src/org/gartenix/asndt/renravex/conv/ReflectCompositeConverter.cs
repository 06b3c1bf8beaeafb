/*
 * Maps a class-based composite type onto the composite converter operations by reflection. The
 * constructor collects fields marked ComponentField and sorts them by the attribute's number.
 * Component index i therefore means the i-th field in that order for both getComponentObject and
 * setComponentObject. New instances come from the type's parameterless constructor.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using org.gartenix.asndt.renravex.conv;
using org.gartenix.asndt.renravex.conv.attribute;
using org.gartenix.asndt.renravex.error;

namespace org.gartenix.asndt.renravex.conv
{
    public class ReflectCompositeConverter : CompositeConverter
    {

        private Type objectType;

        private List<FieldInfo> componentFields;

        public ReflectCompositeConverter(Type objectType)
        {
            this.objectType = objectType;
            IEnumerable<FieldInfo> fields = objectType.GetRuntimeFields();
            componentFields = new List<FieldInfo>();
            foreach (var fieldInfo in fields)
            {
                if (fieldInfo.IsDefined(typeof(ComponentField), false))
                {
                    componentFields.Add(fieldInfo);
                }
            }
            // Positions follow the attribute numbers, not declaration order: fields marked 2, 0
            // and 1 land at indices 2, 0 and 1 after sorting.
            componentFields.Sort((x, y) =>
            {
                ComponentField xa = (ComponentField)x.GetCustomAttribute(typeof(ComponentField));
                ComponentField ya = (ComponentField)y.GetCustomAttribute(typeof(ComponentField));
                return xa.Value.CompareTo(ya.Value);
            });
        }

        public override object createObject()
        {
            // objectType must have a public parameterless constructor or be a value type, or
            // Activator throws.
            return Activator.CreateInstance(objectType);
        }

        public override object getComponentObject(object value, int index)
        {
            // An out-of-range read returns null instead of throwing, unlike setComponentObject.
            if(index<0 || index>=componentFields.Count)
            {
                return null;
            }
            FieldInfo componentField = componentFields[index];
            try
            {
                return componentField.GetValue(value);
            }
            catch (Exception e)
            {
                throw new AsnRuntimeException("Failed get component field" + componentField.Name, e);
            }
        }

        public override void setComponentObject(object value, int index, object componentObject)
        {
            // Writes are strict: any index outside 0 to Count-1 throws.
            if (index < 0 || index >= componentFields.Count)
            {
                throw new AsnRuntimeException("index out bounds" + index);
            }
            FieldInfo componentField = componentFields[index];
            try
            {
                // A componentObject whose type does not fit the field makes SetValue throw, and
                // that is rethrown wrapped in AsnRuntimeException.
                componentField.SetValue(value, componentObject);
            }
            catch (Exception e)
            {
                throw new AsnRuntimeException("Failed get component field" + componentField.Name, e);
            }
        }

        public override bool isAnonymous()
        {
            // Only an Anonymous attribute placed directly on objectType counts, because inherit is
            // false.
            return objectType.GetTypeInfo().IsDefined(typeof(Anonymous), false);
        }
    }
}
