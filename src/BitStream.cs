namespace Pellatia.Online
{
	// Messages packed bit by bit: each value goes least significant bit first, and each byte fills from its lowest bit.
	public static class BitStream
	{
		public class BitStreamWriter
		{
			private FastList<byte> m_buffer;
			private int m_bitPosition;

			public BitStreamWriter(FastList<byte> buffer)
			{
				Reset(buffer);
			}

			// Goes on writing after what the buffer holds.
			public void Reset(FastList<byte> buffer)
			{
				m_buffer = buffer;
				m_bitPosition = buffer.Count * 8;
			}

			public void WriteBit(bool bit)
			{
				int bitInByte = m_bitPosition % 8;
				if (bitInByte == 0)
				{
					m_buffer.Add(0);
				}
				if (bit)
				{
					m_buffer._items[m_buffer.Count - 1] |= (byte)(1 << bitInByte);
				}
				m_bitPosition++;
			}

			public void WriteUInt32(uint value, int bitCount)
			{
				for (int i = 0; i < bitCount; i++)
				{
					WriteBit((value >> i & 1) != 0);
				}
			}
		}

		public class BitStreamReader
		{
			private byte[] m_data;
			private uint m_bitCount;
			private uint m_bitPosition;

			public BitStreamReader(FastList<byte> buffer)
			{
				Reset(buffer._items, (uint)buffer.Count * 8);
			}

			public void Reset(byte[] data, uint bitCount)
			{
				m_data = data;
				m_bitCount = bitCount;
				m_bitPosition = 0;
			}

			// Past the end of the data it reads zeros.
			public bool ReadBit()
			{
				if (m_bitPosition >= m_bitCount)
				{
					return false;
				}
				bool bit = (m_data[m_bitPosition / 8] & 1 << (int)(m_bitPosition % 8)) != 0;
				m_bitPosition++;
				return bit;
			}

			public uint ReadUInt32(int bitCount)
			{
				uint value = 0;
				for (int i = 0; i < bitCount; i++)
				{
					if (ReadBit())
					{
						value |= 1u << i;
					}
				}
				return value;
			}
		}
	}
}
