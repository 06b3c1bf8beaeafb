/*
 * Root type for all converters; it inherits Constants and reports not anonymous unless a subclass
 * overrides isAnonymous.
 */
using System;
using org.gartenix.asndt.renravex.type;
namespace org.gartenix.asndt.renravex.conv
{
    public abstract class AsnConverter : Constants
    {
        public virtual Boolean isAnonymous()
        {
            return false;
        }
    }
}
