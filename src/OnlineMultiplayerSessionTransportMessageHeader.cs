namespace Pellatia.Online
{
	// Starts every message: whether it is the game's, and which of its messages.
	public class OnlineMultiplayerSessionTransportMessageHeader
	{
		public bool IsGameMessage;
		public byte MessageTypeId;

		public void Serialize(BitStream.BitStreamWriter writer)
		{
			writer.WriteBit(IsGameMessage);
			writer.WriteUInt32(MessageTypeId, 8);
		}

		public void Deserialize(BitStream.BitStreamReader reader)
		{
			IsGameMessage = reader.ReadBit();
			MessageTypeId = (byte)reader.ReadUInt32(8);
		}
	}
}
