/*
 * Holds a 64-bit online user ID and converts it to and from two signed 32-bit halves. The byte
 * offsets follow BitConverter.IsLittleEndian, so the high half is the upper 32 bits on either byte
 * order.
 */
using System;
using System.Linq;

public class OnlinePlayerID
{
	public ulong UserID;

    public OnlinePlayerID()
    {
    }

    public OnlinePlayerID(ulong userID)
	{
		UserID = userID;
	}

	public int IntValueHigh()
	{
		int startIndex = BitConverter.IsLittleEndian ? 4 : 0;
		return BitConverter.ToInt32(BitConverter.GetBytes(UserID), startIndex);
	}

	public int IntValueLow()
	{
		int startIndex = BitConverter.IsLittleEndian ? 0 : 4;
		return BitConverter.ToInt32(BitConverter.GetBytes(UserID), startIndex);
	}

	/// <summary>
	/// Inverse of the two getters: high 1 and low 2 rebuild 0x0000000100000002.
	/// </summary>
	public void SetIdFromInts(int intValueHigh, int intValueLow)
	{
		byte[] hexValue = BitConverter.IsLittleEndian ? BitConverter.GetBytes(intValueLow).Concat(BitConverter.GetBytes(intValueHigh)).ToArray() : BitConverter.GetBytes(intValueHigh).Concat(BitConverter.GetBytes(intValueLow)).ToArray();
		UserID = BitConverter.ToUInt64(hexValue, 0);
	}
}
