/*
 * Provides the growable, position-based byte buffers that ASN.1 encoders write into and decoders
 * read from. AsnBuffer keeps a byte array with a position, a limit and a capacity: reads stop at
 * the limit and writes stop at the capacity, unless auto-expand is on, in which case ExpandBuffer
 * grows the array. Allocate and Wrap pick the concrete buffer from the encoding-rule byte:
 * ByteBuffer for BER through DER, OCTET and XML, and BitBuffer for the packed rules. The byte get
 * and put methods in AsnBuffer throw until a subclass overrides them. A writer normally fills the
 * buffer, then calls Flip, so that reads, Array and ToString see exactly the bytes written.
 */
using System;

namespace org.gartenix.asndt.renravex.type
{
    /// <summary>
    /// The position is relative to _offset. Position returns _offset + _position, and its setter
    /// takes the same form back, so a position read can be assigned again.
    /// </summary>
    public abstract class AsnBuffer : IntegerUtils
    {
        protected byte[] _buf;
        protected int _position;
        protected int _limit;
        protected int _capacity;
        /// <summary>
        /// When true, a write past the capacity grows the array instead of throwing
        /// BufferOverflowException.
        /// </summary>
        protected bool _autoExpand;
        /// <summary>
        /// Growth step for ExpandBuffer; zero or less means the capacity doubles. It starts from
        /// BufferOptions.BUF_INC when the buffer is created.
        /// </summary>
        protected int _increment;
        /// <summary>
        /// Added to _position when Position is read and subtracted when it is set; reads, writes
        /// and bounds checks all use the raw _position.
        /// </summary>
        protected int _offset;
        protected byte _encodingRules;
        protected bool _verbose;

        protected AsnBuffer()
        {
            _increment = BufferOptions.BUF_INC;
        }

        /// <summary>
        /// A negative length throws ArgumentException before any rule check. A rule byte outside
        /// every accepted range also throws ArgumentException, with the rule value appended to the
        /// message.
        /// </summary>
        public static AsnBuffer Allocate(int length, byte encodingRules)
        {
            if (length < 0)
            {
                throw new System.ArgumentException(SecureResources.ResourceStrings.GetResourceString(unchecked(-(152174467)) ^ -152171625));
            }
            // The checks rely on the rule constants being ordered so that BASIC to DISTINGUISHED,
            // and UNALIGNED_PACKED to ALIGNED_PACKED, are contiguous inclusive ranges.
            if (encodingRules >= BASIC_ENCODING_RULES && encodingRules <= DISTINGUISHED_ENCODING_RULES)
            {
                return new ByteBuffer(length, encodingRules);
            }
            else if (encodingRules >= UNALIGNED_PACKED_ENCODING_RULES && encodingRules <= ALIGNED_PACKED_ENCODING_RULES)
            {
                return new BitBuffer(length, encodingRules);
            }
            else if (encodingRules == OCTET_ENCODING_RULES)
            {
                return new ByteBuffer(length, encodingRules);
            }
            else if (encodingRules == XML_ENCODING_RULES)
            {
                return new ByteBuffer(length, encodingRules);
            }
            else
            {
                throw new System.ArgumentException(SecureResources.ResourceStrings.GetResourceString(2106243825 ^ 2106242787) + encodingRules.ToString());
            }
        }

        /// <summary>
        /// Same rule dispatch as Allocate, but wraps the caller's array for reading, with the limit
        /// set to the array length.
        /// </summary>
        public static AsnBuffer Wrap(byte[] array, byte encodingRules)
        {
            if (encodingRules >= BASIC_ENCODING_RULES && encodingRules <= DISTINGUISHED_ENCODING_RULES)
            {
                return new ByteBuffer(array, encodingRules);
            }
            else if (encodingRules >= UNALIGNED_PACKED_ENCODING_RULES && encodingRules <= ALIGNED_PACKED_ENCODING_RULES)
            {
                return new BitBuffer(array, encodingRules);
            }
            else if (encodingRules == OCTET_ENCODING_RULES)
            {
                return new ByteBuffer(array, encodingRules);
            }
            else if (encodingRules == XML_ENCODING_RULES)
            {
                return new ByteBuffer(array, encodingRules);
            }
            else
            {
                throw new System.ArgumentException(SecureResources.ResourceStrings.GetResourceString(-591143876 ^ -591146962) + encodingRules.ToString());
            }
        }

        public abstract byte[] Array();

        public void Flush()
        {
        }

        public int Position
        {
            set
            {
                // Example: with _offset 4, setting Position to 10 stores 6 and needs _limit of at
                // least 6; setting it below 4 gives a negative result and throws.
                int newPosition = value - _offset;
                if (newPosition > _limit || newPosition < 0)
                {
                    throw new System.ArgumentOutOfRangeException(SecureResources.ResourceStrings.GetResourceString(544013015 << 4 ^ 114270518), newPosition, SecureResources.ResourceStrings.GetResourceString(~2015410193 ^ -2015409266));
                }
                _position = newPosition;
            }
            get
            {
                return _offset + _position;
            }
        }

        public int Limit
        {
            set
            {
                // The limit may go up to the capacity but not past it, even when auto-expand is
                // on.
                int newLimit = value;
                if (newLimit > _capacity || newLimit < 0)
                {
                    throw new System.ArgumentOutOfRangeException(SecureResources.ResourceStrings.GetResourceString(-1114203563 ^ -1114204631), newLimit, SecureResources.ResourceStrings.GetResourceString(~783077867 ^ -783080844));
                }
                _limit = newLimit;
                // Keeps the invariant position <= limit, so a shrunk limit pulls the position back
                // rather than leaving it past the readable end.
                if (_position > _limit)
                {
                    _position = _limit;
                }
            }
            get
            {
                return _limit;
            }
        }

        public int Capacity
        {
            get
            {
                return _capacity;
            }
        }

        /// <summary>
        /// Uses the raw position, not Position, so _offset does not change the count.
        /// </summary>
        public int Remaining
        {
            get
            {
                return _limit - _position;
            }
        }

        public bool HasRemaining
        {
            get
            {
                return _position < _limit;
            }
        }

        public AsnBuffer AutoExpand()
        {
            // Increment 0 makes ExpandBuffer double the capacity on each growth.
            return AutoExpand(0);
        }

        public AsnBuffer AutoExpand(int byIncrement)
        {
            _autoExpand = true;
            // A positive increment grows by that many bytes each time, but never less than the
            // write needs, because ExpandBuffer raises the result to minCapacity.
            _increment = byIncrement;
            return this;
        }

        protected abstract void ExpandBuffer(int minCapacity);

        public int Offset
        {
            get
            {
                return _offset;
            }
            // Moves Position by the change in offset without touching _position; for example,
            // raising the offset from 0 to 3 turns a Position of 5 into 8.
            set
            {
                _offset = value;
            }
        }

        public AsnBuffer Verbose()
        {
            _verbose = true;
            return this;
        }

        public AsnBuffer Clear()
        {
            // The whole backing array is zeroed, not just up to the limit, and the limit returns
            // to the full capacity, ready for writing.
            _position = 0;
            _limit = _capacity;
            for (int i = 0; i < _buf.Length; i++)
                _buf[i] = 0;
            return this;
        }

        public AsnBuffer Flip()
        {
            // After writing, this marks the written bytes as the readable range: position 5
            // becomes limit 5 with position 0.
            _limit = _position;
            _position = 0;
            return this;
        }

        public byte encodingRules()
        {
            return _encodingRules;
        }

        protected int nextGetIndex()
        {
            // Reads are bounded by the limit, so a freshly allocated ByteBuffer, whose limit is 0,
            // cannot be read until Flip or Limit sets one.
            if (_position >= _limit)
            {
                throw new org.gartenix.asndt.renravex.error.BufferUnderflowException(SecureResources.ResourceStrings.GetResourceString(-1138509628 ^ -1138510764), _position);
            }
            return _position++;
        }

        /// <summary>
        /// Reserves nb bytes at once and returns the index of the first one; on underflow the
        /// position is left unchanged.
        /// </summary>
        protected int nextGetIndex(int nb)
        {
            if (_limit - _position < nb)
            {
                throw new org.gartenix.asndt.renravex.error.BufferUnderflowException(SecureResources.ResourceStrings.GetResourceString(unchecked(585504828 - 1720830407) ^ -1135328539), _position);
            }
            int p = _position;
            _position += nb;
            return p;
        }

        protected int nextPutIndex()
        {
            // Writes are bounded by the capacity, not the limit, so writing never moves the limit;
            // Flip is needed to expose the written bytes.
            if (_position >= _capacity)
            {
                if (_autoExpand)
                {
                    ExpandBuffer(_position + 1);
                }
                else
                {
                    throw new org.gartenix.asndt.renravex.error.BufferOverflowException(SecureResources.ResourceStrings.GetResourceString(unchecked(-(-551409727)) ^ 551408773), _position);
                }
            }
            return _position++;
        }

        protected int nextPutIndex(int nb)
        {
            if (_capacity - _position < nb)
            {
                if (_autoExpand)
                {
                    // Asks for exactly position + nb bytes; ExpandBuffer may give more through its
                    // increment or doubling.
                    ExpandBuffer(_position + nb);
                }
                else
                {
                    throw new org.gartenix.asndt.renravex.error.BufferOverflowException(SecureResources.ResourceStrings.GetResourceString(154174984 ^ 154176178), _position);
                }
            }
            int p = _position;
            _position += nb;
            return p;
        }

        protected int checkIndex(int i)
        {
            if ((i < 0) || (i >= _limit))
            {
                throw new System.IndexOutOfRangeException();
            }
            return i;
        }

        /// <summary>
        /// Checks that nb bytes starting at i lie inside the limit; writing it as nb &gt; _limit -
        /// i avoids overflowing i + nb.
        /// </summary>
        protected int checkIndex(int i, int nb)
        {
            if ((i < 0) || (nb > _limit - i))
            {
                throw new System.IndexOutOfRangeException();
            }
            return i;
        }

        protected void checkBounds(int off, int len, int size)
        {
            // ORing the four values leaves the sign bit set if any of them is negative, including
            // off + len when it wraps past int.MaxValue. Example: off 2, len 3, size 4 gives size
            // - 5 = -1, so the call throws.
            if ((off | len | (off + len) | (size - (off + len))) < 0)
            {
                throw new System.IndexOutOfRangeException();
            }
        }

        /// <summary>
        /// This method and the other get and put methods below throw AsnRuntimeException unless a
        /// subclass overrides them; ByteBuffer overrides all of them.
        /// </summary>
        internal virtual byte GetByte()
        {
            throw new org.gartenix.asndt.renravex.error.AsnRuntimeException(SecureResources.ResourceStrings.GetResourceString(-56612254 ^ -56613248));
        }

        internal virtual void PutByte(byte b)
        {
            throw new org.gartenix.asndt.renravex.error.AsnRuntimeException(SecureResources.ResourceStrings.GetResourceString(~653174588 ^ -653175775));
        }

        internal virtual void GetBytes(byte[] dst)
        {
            throw new org.gartenix.asndt.renravex.error.AsnRuntimeException(SecureResources.ResourceStrings.GetResourceString(-863433730 << 1 ^ -1726866658));
        }

        internal virtual void GetBytes(byte[] dst, int offset, int length)
        {
            throw new org.gartenix.asndt.renravex.error.AsnRuntimeException(SecureResources.ResourceStrings.GetResourceString(~783077867 ^ -783080714));
        }

        internal virtual void PutBytes(byte[] src)
        {
            throw new org.gartenix.asndt.renravex.error.AsnRuntimeException(SecureResources.ResourceStrings.GetResourceString(962063831 ^ 1049115418 ^ 132110895));
        }

        internal virtual void PutBytes(byte[] src, int offset, int length)
        {
            throw new org.gartenix.asndt.renravex.error.AsnRuntimeException(SecureResources.ResourceStrings.GetResourceString(unchecked(-(-1485812007)) ^ 1485815237));
        }

        internal virtual void PutBytesReversed(byte[] src, int length)
        {
            throw new org.gartenix.asndt.renravex.error.AsnRuntimeException(SecureResources.ResourceStrings.GetResourceString(unchecked(-(40048124)) ^ -40048922));
        }

        internal virtual void PutBytesReversed(byte[] src, int offset, int length)
        {
            throw new org.gartenix.asndt.renravex.error.AsnRuntimeException(SecureResources.ResourceStrings.GetResourceString(620615589 ^ 620616519));
        }
    }

    public class BufferOptions
    {
        /// <summary>
        /// These are static and writable; a change to BUF_INC affects only buffers constructed
        /// afterwards, because the constructor copies it once.
        /// </summary>
        public static int BUF_SIZE = 1024;
        public static int BUF_INC = 0;
    }

    public class ByteBuffer : AsnBuffer
    {
        /// <summary>
        /// A fresh write buffer has a limit of 0, so it holds nothing readable until Flip is
        /// called.
        /// </summary>
        public ByteBuffer(int length, byte encodingRules)
        {
            _buf = new byte[length];
            _position = 0;
            _limit = 0;
            _capacity = length;
            _encodingRules = encodingRules;
        }

        public ByteBuffer(byte[] array, byte encodingRules)
        {
            // The caller's array is used directly, so writes go into it until an expansion
            // replaces it.
            _buf = array;
            _position = 0;
            _limit = array.Length;
            _capacity = array.Length;
            _encodingRules = encodingRules;
        }

        public override byte[] Array()
        {
            // When the limit is 0 one byte is copied, so the result is never empty; callers must
            // Flip first, or only that first byte comes back.
            if (_limit == 0)
                _limit = 1;
            byte[] result = new byte[_limit];
            System.Array.Copy(_buf, 0, result, 0, _limit);
            return result;
        }

        /// <summary>
        /// Reverses the first _position bytes in place and leaves everything after them untouched;
        /// for example, A B C with position 3 becomes C B A.
        /// </summary>
        internal void Reverse()
        {
            for (int i = 0, j = _position - 1; i < j; i++, j--)
            {
                byte swap = _buf[i];
                _buf[i] = _buf[j];
                _buf[j] = swap;
            }
        }

        protected override void ExpandBuffer(int minCapacity)
        {
            try
            {
                int newCapacity = 0;
                if (_increment > 0)
                {
                    newCapacity = _capacity + _increment;
                }
                else
                {
                    // Doubles the capacity; if the sum overflows to a negative value, the added
                    // amount is halved until it fits. Example: a capacity of 1,500,000,000
                    // overflows when doubled, so it adds 750,000,000, which still overflows, and
                    // then 375,000,000, which gives 1,875,000,000.
                    int defaultIncrement = _capacity;
                    newCapacity = _capacity + defaultIncrement;
                    while (newCapacity < 0)
                    {
                        defaultIncrement >>= 1;
                        newCapacity = _capacity + defaultIncrement;
                    }
                    if (newCapacity < 0)
                    {
                        throw new org.gartenix.asndt.renravex.error.BufferOverflowException(SecureResources.ResourceStrings.GetResourceString(1197269278 ^ 1197272080), _position);
                    }
                }
                // A zero capacity doubles to zero, so this floor is what makes the first write
                // into an empty buffer succeed.
                if (newCapacity < minCapacity)
                    newCapacity = minCapacity;
                byte[] newBuf = new byte[newCapacity];
                // Only the bytes before the position are carried over; any bytes between the
                // position and the old capacity are not copied into the new array.
                System.Array.Copy(_buf, 0, newBuf, 0, _position);
                for (int i = _position; i < newCapacity; ++i)
                {
                    newBuf[i] = 0;
                }
                _buf = newBuf;
                _capacity = newCapacity;
            }
            catch (Exception e)
            {
                // Any failure during growth, such as running out of memory for the new array, is
                // rethrown as BufferOverflowException carrying the current position.
                throw new org.gartenix.asndt.renravex.error.BufferOverflowException(e, _position);
            }
        }

        internal override byte GetByte()
        {
            int i = nextGetIndex();
            return _buf[i];
        }

        internal override void PutByte(byte b)
        {
            int nextIndex = nextPutIndex();
            _buf[nextIndex] = b;
        }

        internal override void GetBytes(byte[] dst)
        {
            GetBytes(dst, 0, dst.Length);
        }

        internal override void GetBytes(byte[] dst, int offset, int length)
        {
            // Bytes are read one at a time after the bounds check, so an underflow part way
            // through leaves dst partly filled and the position advanced.
            checkBounds(offset, length, dst.Length);
            int end = offset + length;
            for (int i = offset; i < end; i++)
            {
                dst[i] = GetByte();
            }
        }

        internal override void PutBytes(byte[] src)
        {
            PutBytes(src, 0, src.Length);
        }

        /// <summary>
        /// Each byte goes through PutByte, so the buffer may grow several times during a single
        /// long copy when auto-expand uses a small increment.
        /// </summary>
        internal override void PutBytes(byte[] src, int offset, int length)
        {
            checkBounds(offset, length, src.Length);
            int end = offset + length;
            for (int i = offset; i < end; i++)
            {
                PutByte(src[i]);
            }
        }

        internal override void PutBytesReversed(byte[] src, int length)
        {
            PutBytesReversed(src, 0, length);
        }

        internal override void PutBytesReversed(byte[] src, int offset, int length)
        {
            checkBounds(offset, length, src.Length);
            // Writes from the last byte back to the first; for example, src {1, 2, 3} with offset
            // 0 and length 2 writes 2 and then 1.
            for (int i = offset + length - 1; i >= offset; i--)
            {
                PutByte(src[i]);
            }
        }

        public override string ToString()
        {
            // Shows only the unread bytes from the position up to the limit, so after Flip it
            // shows the whole encoding.
            return IntegerUtils.BytesToHexRange(_buf, _position, _limit);
        }
    }
}
