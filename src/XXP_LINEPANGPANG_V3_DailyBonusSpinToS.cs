/*
 * Request message for a daily bonus spin that carries only a user number. It is sized, written and
 * read as the message ID followed by userNo. The ID is left out when the sub-message flag is set.
 */
using System.IO;
using System.Net;

using XDR;
using XDR.Translator;

public sealed class XXP_LINEPANGPANG_V3_DailyBonusSpinToS : IMessage
{
	public const int nMsgID = 253372682; 

	public ulong    userNo ;

	bool bSubMessageFlag = false;

	public override int GetID() { return nMsgID; }
	public override string GetName() { return "XXP_LINEPANGPANG_V3_DailyBonusSpinToS"; }
	public override int GetLength()
	{
		int length = 0;
		if ( !bSubMessageFlag ) length += Serializer.GetIntLength( nMsgID );

		length += Serializer.GetULongLength( userNo );
		return length;
	}

	public override void Save(System.IO.BinaryWriter stream)
	{
		// The ID goes out big-endian through HostToNetworkOrder; Load reverses this and compares
		// the result with nMsgID.
		if ( !bSubMessageFlag ) stream.Write( IPAddress.HostToNetworkOrder( nMsgID ) );

		Serializer.SaveULong( stream, userNo );
	}

	public override void Load(System.IO.BinaryReader stream)
	{
		if ( !bSubMessageFlag )
		{
			int nID = IPAddress.NetworkToHostOrder( stream.ReadInt32() );
			// A mismatched ID throws XDRException before userNo is read.
			if ( nID != nMsgID ) throw new XDR.XDRException("XXP_LINEPANGPANG_V3_DailyBonusSpinToS.Load() - Invalid message identifier");
		}

		userNo = Serializer.LoadULong( stream );
	}

	public XXP_LINEPANGPANG_V3_DailyBonusSpinToS()
	{
		this.bSubMessageFlag = false;
	}

	public override void SetSubMessageFlag(bool bSubMessageFlag)
	{
		this.bSubMessageFlag = bSubMessageFlag;
	}

	public override bool GetSubMessageFlag()
	{
		return bSubMessageFlag;
	}
}
