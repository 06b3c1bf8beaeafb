using System;

using org.gartenix.asndt.renravex.error;

namespace org.gartenix.asndt.renravex.type
{

  /// <summary>
  /// Buffer that is organized by bytes, but supports putting/getting individual bits.
  /// </summary>
  public class BitBuffer : AsnBuffer
  {

    //
    // The fields below are used for aligned PER codec.  
    //
    private  bool align;

    /// <summary>
    /// Positions, limit and capacity are counted in bits, not bytes, so a buffer of length bytes
    /// holds length * 8 bits.
    /// </summary>
    public  BitBuffer(int length, byte encodingRules):base()
    {
      _buf = new byte[length];
      _position = 0;
      // A write buffer starts empty; the limit grows as bits are put, and Array() derives the
      // output length from it.
      _limit = 0;	//Must be 0
      _capacity = length << 3;
      _encodingRules = encodingRules;

      // Alignment is on only for encoding rules value 4, which Codec.Create also routes to the PER
      // codec.
      align = (encodingRules == ALIGNED_PACKED_ENCODING_RULES);
    }

    /// <summary></summary>
    /// <remarks>
    /// Building a bitbuffer around a byte array.  Note that the internal array is NOT copied
    /// from a, so the caller is probably sharing the byte array, and had better not modify 
    /// it themselves until after they are done with this buffer.
    /// </remarks>
    public  BitBuffer(byte[] array, byte encodingRules):base()
    {
      _buf = array;
      _position = 0;
      // A read buffer starts with its limit at the end of the array, so every bit of the array can
      // be read.
      _limit = array.Length << 3;
      _capacity = array.Length << 3;
      _encodingRules = encodingRules;

      align = (encodingRules == ALIGNED_PACKED_ENCODING_RULES);
    }

    public bool Align
    {
      get
      {
        return align;
      }

    }

    public override byte[] Array()
    {
      // An empty buffer still yields one byte: a limit of 0 is raised to 1 before the length is
      // worked out.
      if (_limit == 0)
        _limit = 1;
      // Rounds the bit limit up to whole bytes, for example a limit of 9 bits gives ((9 - 1) >> 3)
      // + 1 = 2 bytes, and a limit of 8 gives 1 byte.
      int length = ((_limit - 1) >> 3) + 1;
      byte[] buf = new byte[length];
      System.Array.Copy(_buf, 0, buf, 0, length);
      return buf;
    }

    /// <summary>
    /// Expands the internal buffer to the given minimum capacity.
    /// </summary>
    protected override void ExpandBuffer(int minCapacity)
    {
      try
      {
        int newCapacity = 0;

        // A positive increment grows the buffer by a fixed number of bits; otherwise the capacity
        // doubles.
        if (_increment > 0)
        {
          newCapacity = _capacity + _increment;
        }
        else
        {
          int defaultIncrement = _capacity;
          newCapacity = _capacity + defaultIncrement;

          // If doubling overflows int, the added amount is halved until the sum fits again.
          while (newCapacity < 0)
          {
            defaultIncrement >>= 1;
            newCapacity = _capacity + defaultIncrement;
          }

          if (newCapacity < 0)
            throw new BufferOverflowException(SecureResources.ResourceStrings.GetResourceString(1086938727 ^ 1086935913), _position);
        }

        // Growth never stops short of the requested capacity, even when doubling or the increment
        // would.
        if (newCapacity < minCapacity)
          newCapacity = minCapacity;

        // Only the bytes up to the current bit position are copied, rounded up to a whole byte.
        int oldLength = ((_position - 1) >> 3) + 1;
        int newLength = ((newCapacity - 1) >> 3) + 1;
        byte[] tBuf = new byte[newLength];
        System.Array.Copy(_buf, 0, tBuf, 0, oldLength);

        // New bytes must be zero because WriteLongBits ORs bits into the array rather than
        // overwriting them.
        for (int i = oldLength; i < newLength; i++)
          tBuf[i] = 0;

        _buf = tBuf;
        _capacity = newCapacity;
      }
      catch (Exception oe)
      {
        // Any failure while growing, such as running out of memory, is reported as a buffer
        // overflow at the current position.
        throw new BufferOverflowException(oe, _position);
      }
    }

    //
    // Bit Put/Get Methods
    //

    /// <summary></summary>
    /// <remarks>
    /// Gets the bit at the next index in this buffer and then increments the position.
    /// Returns
    ///     The bit value at the next position
    /// </remarks>
    internal bool ReadBit()
    {
      int _current_index = nextGetIndex();
      // Bit index 0 is the most significant bit of each byte, so bit i is in byte i >> 3 at offset
      // i & 7 from the top.
      int arrayIndex = _current_index >> 3;
      int bitIndex = _current_index & 7;

      return (this._buf[arrayIndex] & Constants.SET_MASK[bitIndex]) != 0;
    }

    /// <summary></summary>
    /// <remarks>
    /// Puts a bit at the next index in this buffer and then increments the position.
    /// Parameter
    ///     The 1-bit value to be put
    /// </remarks>
    internal void WriteBit(bool x)
    {
      int _current_index = nextPutIndex();
      int arrayIndex = _current_index >> 3;
      int bitIndex = _current_index & 7;

      // Single bits are set or cleared, so this write also overwrites bits that were already
      // there.
      if (x)
        this._buf[arrayIndex] = (byte)(this._buf[arrayIndex] | Constants.SET_MASK[bitIndex]);
      else
        this._buf[arrayIndex] = (byte)(this._buf[arrayIndex] & Constants.CLEAR_MASK[bitIndex]);
    }

    /// <summary></summary>
    /// <remarks>
    /// Gets the byte at the next index, checking to see if it should be aligned.
    /// Parameter
    ///     A flag indicating whether or not alignment should be done prior to reading the byte
    /// Returns
    ///     The byte value that was read
    /// </remarks>
    internal byte ReadByte(bool condition)
    {
      if (condition)
      {
        // Once aligned, the byte is a whole array element and can be read without shifting.
        AlignToByte();
        int _current_index = nextGetIndex(8);
        int arrayIndex = _current_index >> 3;

        return _buf[arrayIndex];
      }
      else
      {
        int _current_index = nextGetIndex(8);
        int arrayIndex = _current_index >> 3;
        int bitIndex = _current_index & 7;

        if (bitIndex == 0)
        {
          return this._buf[arrayIndex];
        }
        else
        {
          byte theValue = this._buf[arrayIndex];
          // An unaligned byte spans two array bytes: the low bits of the first byte followed by
          // the high bits of the second.
          byte nextValue = this._buf[arrayIndex + 1];

          // For example, at bitIndex 3 the value is the low 5 bits of theValue shifted up by 3,
          // followed by the top 3 bits of nextValue.
          return ((byte)(((((int)theValue & Constants.FIRST_MASK[bitIndex]) << bitIndex) | (((int)nextValue & Constants.SECOND_MASK[bitIndex]) >> (8 - bitIndex)))));
        }
      }
    }

    /// <summary></summary>
    /// <remarks>
    /// Puts a byte at the next index, aligning first if the flag is set.
    /// Parameter
    ///     A flag indicating whether or not alignment should be done prior to writing the byte
    /// </remarks>
    internal void WriteByte(byte x, bool condition)
    {
      if (condition)
      {
        AlignToByte();
        int _current_index = nextPutIndex(8);
        int arrayIndex = _current_index >> 3;

        _buf[arrayIndex] = x;
      }
      else
      {
        int _current_index = nextPutIndex(8);
        int arrayIndex = _current_index >> 3;
        int bitIndex = _current_index & 7;

        if (bitIndex == 0)
          _buf[arrayIndex] = x;
        else
        {
          // An unaligned byte is split across two array bytes; the bits outside its range are kept
          // and the bits inside are replaced.
          _buf[arrayIndex] = (byte)(_buf[arrayIndex] & Constants.SECOND_MASK[bitIndex]);
          _buf[arrayIndex] = (byte)(_buf[arrayIndex] | (((int)x >> bitIndex) & Constants.FIRST_MASK[bitIndex]));
          _buf[arrayIndex + 1] = (byte)(_buf[arrayIndex + 1] & Constants.FIRST_MASK[bitIndex]);
          _buf[arrayIndex + 1] = (byte)(_buf[arrayIndex + 1] | (((int)x << (8 - bitIndex)) & Constants.SECOND_MASK[bitIndex]));
        }
      }
    }

    /// <summary></summary>
    /// <remarks>
    /// Gets a boolean array.
    /// </remarks>
    internal void ReadBits(ref bool[] array)
    {
      ReadBitsRange(ref array, 0, array.Length);
    }

    /// <summary></summary>
    /// <remarks>
    /// Gets a boolean array.
    /// The integer offset determines the starting point in the this array from which to start reading bits
    /// The integer length is the amount of bits to be read
    /// </remarks>
    internal void ReadBitsRange(ref bool[] array, int offset, int length)
    {
      checkBounds(offset, length, array.Length);

      // Reads one bit at a time into array[offset .. offset + length).
      for (int i = offset, end = offset + length; i < end; i++)
        array[i] = ReadBit();
    }

    /// <summary></summary>
    /// <remarks>
    /// Gets a long of nbit bits, aligning first if the flag is set and nbit is positive.
    /// </remarks>
    internal long ReadLongBits(int nbit, bool align)
    {
      // Alignment is skipped when no bits are read, so a zero-width field never moves the
      // position.
      if (align && (nbit > 0))
        AlignToByte();

      return ReadLongBits(nbit);
    }

    /// <summary></summary>
    /// <remarks>
    /// Gets a long of some series of bits.  The parameter held is the number of bits to be read.
    /// Parameter 
    ///     The bit range to be read
    /// Returns
    ///     A long value that was read (if all goes well)
    /// This method takes a starting bit and progresses to the last requested bit in the byte array. 
    /// When the bit gathering is done, the long of those bits is returned.  If you don't want to 
    /// start in the middle of a byte, the method AlignToByte() should be called before calling this method
    /// so that you can safely start at the beginning of a byte.
    /// </remarks>
    internal long ReadLongBits(int range)
    {
      // A zero range returns without moving the position.
      if (range == 0)
        return 0;

      int _current_index = nextGetIndex(range);
      int startIndex = _current_index >> 3;
      int startBitIndex = _current_index & 7;
      // The end index is exclusive; for example, a start of 5 with a range of 6 gives bits 5 to
      // 10, so endIndex is 1 and endBitIndex is 3.
      int endIndex = (_current_index + range) >> 3;
      int endBitIndex = (_current_index + range) & 7;

      // The first byte gives only its bits from startBitIndex on; the bits before them are masked
      // off.
      long theBits = (((int)this._buf[startIndex] & Constants.FIRST_MASK[startBitIndex]));

      for (int i = (startIndex + 1); i < endIndex; i++)
        theBits = ((theBits << 8) | (((int)this._buf[i] & 0xff)));

      if (startIndex == endIndex)
      {
        // When the whole range is inside one byte, the unused low bits are shifted out; in the
        // example above, 3 bits starting at bit 5 are shifted right by 8 - 8 = 0.
        theBits = theBits >> (8 - endBitIndex);
      }
      else if (endBitIndex != 0)
      {
        // Takes the top endBitIndex bits of the final partial byte and appends them under the bits
        // gathered so far.
        long lastBits = (((int)this._buf[endIndex] & Constants.SECOND_MASK[endBitIndex]) >> (8 - endBitIndex));

        theBits = ((theBits << endBitIndex) | lastBits);
      }

      return theBits;
    }

    /// <summary></summary>
    /// <remarks>
    /// Reads bytes from this buffer into the whole of the given array.
    /// </remarks>
    internal void ReadBytes(byte[] buf, bool align)
    {
      ReadBytesRange(buf, 0, buf.Length, align);
    }

    /// <summary></summary>
    /// <remarks>
    /// Reads bytes from this BitBuffer into a byte array.
    /// Parameter 
    ///     buf The byte array that receives the bytes of this buffer
    ///     offset The index in buf of the first byte to fill
    ///     length The number of bytes to read
    ///     alignmentNeeded A boolean value whether or not alignment would be needed.
    /// </remarks>
    internal void ReadBytesRange(byte[] buf, int offset, int length, bool alignmentNeeded)
    {
      checkBounds(offset, length, buf.Length);

      int endIndex = offset + length;

      if (length > 0)
      {
        // In the aligned case each byte is a whole array element, so the bytes are copied directly
        // after one alignment.
        if (alignmentNeeded)
        {
          AlignToByte();
          int _current;
          for (int i = offset; i < endIndex; i++)
          {
            _current = nextGetIndex(8) >> 3;
            buf[i] = this._buf[_current];
          }
        }
        else
        {
          for (int i = offset; i < endIndex; i++)
            buf[i] = ReadByte(alignmentNeeded);
        }
      }
    }

    /// <summary></summary>
    /// <remarks>
    /// Puts the whole of a boolean array into this buffer.
    /// </remarks>
    internal void WriteBits(ref bool[] array)
    {
      WriteBitsRange(ref array, 0, array.Length);
    }

    /// <summary></summary>
    /// <remarks>
    /// This method performs a similar task to the WriteBytesRange method, but operates at the bit level 
    /// and puts a boolean array into a BitBuffer.
    /// Parameter 
    ///     array The array that is to have its bits put into this buffer
    ///     offset The bit array indice where we are to start putting bits
    ///     length The amount of bits to put from our start to the end defined by the length
    /// </remarks>
    internal void WriteBitsRange(ref bool[] array, int offset, int length)
    {
      checkBounds(offset, length, array.Length);

      for (int i = offset, end = offset + length; i < end; i++)
        WriteBit(array[i]);
    }

    /// <summary></summary>
    /// <remarks>
    /// Puts the low nbit bits of an int value, aligning first if the flag is set and nbit is positive.
    /// </remarks>
    internal void WriteInt(int value, int nbit, bool alignmentNeeded)
    {
      // Alignment is skipped when no bits are written, matching ReadLongBits.
      if (alignmentNeeded && (nbit > 0))
        AlignToByte();

      WriteIntBits(value, nbit);
    }

    /// <summary></summary>
    /// <remarks>
    /// Puts the low nbit bits of an int value.
    /// </remarks>
    internal void WriteIntBits(int value, int nbit)
    {
      WriteLongBits((long)value, nbit);
    }

    /// <summary></summary>
    /// <remarks>
    /// Puts the low nbit bits of a long value, aligning first if the flag is set and nbit is positive.
    /// </remarks>
    internal void WriteLongBits(long value, int nbit, bool alignmentNeeded)
    {
      if (alignmentNeeded && (nbit > 0))
        AlignToByte();

      WriteLongBits(value, nbit);
    }

    /// <summary></summary>
    /// <remarks>
    /// Puts the low nbit bits of a long value into this BitBuffer. This method takes a starting bit and 
    /// progresses to the last requested bit in the byte array for those added bytes.
    /// Parameter
    ///     The long value or bits that is to be put into this buffer.
    ///     The range of bits to be put into the buffer
    /// </remarks>
    internal void WriteLongBits(long x, int nbit)
    {
      if (nbit == 0)
        return;

      // Keeps only the low nbit bits of x, for example an nbit of 3 gives a mask of 0b111. An nbit
      // of 0 is handled earlier, because a shift of 64 would wrap to 0 and keep all bits.
      long mask = (long)(ulong.MaxValue >> (64 - nbit));

      x &= mask;

      int _current_index = nextPutIndex(nbit);
      int startIndex = _current_index >> 3;
      int startBitIndex = _current_index & 7;
      int endIndex = (_current_index + nbit) >> 3;
      int endBitIndex = (_current_index + nbit) & 7;

      // br is how far x must be shifted right so that its bits line up with byte i. Bytes are
      // combined with OR, so the target bits must already be zero.
      for (int i = startIndex, br = startBitIndex + nbit - 8; i < endIndex; i++, br -= 8)
      {
        this._buf[i] |= (byte)((x >> br) & 0xff);
      }

      if (endBitIndex != 0)
      {
        // The remaining low endBitIndex bits of x are moved up to the top of the last partial
        // byte.
        byte lastByte = (byte)(((x << (8 - endBitIndex)) & Constants.SECOND_MASK[endBitIndex]));
        this._buf[endIndex] |= lastByte;
      }
    }

    /// <summary></summary>
    /// <remarks>
    /// Puts the whole of a byte array into this buffer.
    /// Parameter 
    ///     arrayOfBytes The array of bytes that is to be put into the buffer
    ///     alignmentNeeded A flag value indicating whether or not alignment is necessary
    /// </remarks>
    internal void WriteBytes(byte[] arrayOfBytes, bool alignmentNeeded)
    {
      WriteBytesRange(arrayOfBytes, 0, arrayOfBytes.Length, alignmentNeeded);
    }

    /// <summary></summary>
    /// <remarks>
    /// Puts a byte array into a BitBuffer. The byte array is a buffer that consists of bytes 
    /// with the size of at least one byte. Many of the desired functions of this method are contained
    /// within the WriteByte method.
    /// Parameter 
    ///     bytes The  source byte array
    ///     offset The number of bytes to skip over in our read cycle
    ///     length The number of bytes to read
    ///     alignmentNeeded A boolean value whether or not alignment would be needed.
    /// </remarks>
    internal void WriteBytesRange(byte[] bytes, int offset, int length, bool alignmentNeeded)
    {
      checkBounds(offset, length, bytes.Length);
      int endIndex = offset + length;

      if (length > 0)
      {
        if (alignmentNeeded)
        {
          AlignToByte();
          int _current;

          // Each aligned byte is stored whole, one array element per byte.
          for (int i = offset; i < endIndex; i++)
          {
            _current = nextPutIndex(8) >> 3;
            this._buf[_current] = bytes[i];
          }
        }
        else
        {
          for (int i = offset; i < endIndex; i++)
            WriteByte(bytes[i], alignmentNeeded);
        }
      }
    }

    /// <summary></summary>
    /// <remarks>
    /// Aligns this BitBuffer, moving the position forward to the next byte boundary if it is not on one.
    /// </remarks>
    internal void AlignToByte()
    {
      // For example, at position 13 the offset is 5, so the position moves forward 3 bits to 16. A
      // position already on a byte boundary does not move.
      int x = _position & 7;

      if (x > 0)
      {
        int k = 8 - x;
        _position += k;
      }
    }

    /// <summary></summary>
    /// <remarks>
    /// Returns the string representation of this buffer.
    /// </remarks>
    public override string ToString()
    {
      System.Text.StringBuilder sb = new System.Text.StringBuilder();
      // Dumps the bits from the current position to the limit, then restores the position so that
      // printing does not consume the input.
      int oldpos = Position;

      while (HasRemaining)
        sb.Append(ReadBit() ? '1' : '0');

      Position = oldpos;

      return sb.ToString();
    }
  }
}
