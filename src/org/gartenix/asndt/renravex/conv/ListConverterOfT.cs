/*
 * Overrides createObject so the list conversion gets a List<T> whose capacity is set to the given
 * size.
 */
using System.Collections.Generic;

namespace org.gartenix.asndt.renravex.conv
{

    public class ListConverter<T> : ListConverter
    {
        public ListConverter() { }
        public ListConverter(AsnConverter componentConverter): base(componentConverter) { }
        public override object createObject(int size)
        {
            return new List<T>(size);
        }
    }
}
