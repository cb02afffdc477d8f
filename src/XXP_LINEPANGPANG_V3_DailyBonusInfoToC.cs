/*
 * Message carrying daily bonus info: an error code, remaining free seconds, a price and a level
 * limit. GetLength, Save and Load all handle the fields in the same order. A leading message ID is
 * counted, written and checked only when the sub-message flag is clear. Load throws XDRException
 * when the ID it reads does not match nMsgID.
 */
using System.IO;
using System.Net;

using XDR;
using XDR.Translator;

public sealed class XXP_LINEPANGPANG_V3_DailyBonusInfoToC : IMessage
{
	public const int nMsgID = 212144362; 

	public int     errCode ;
	public uint    remainFreeSec ;
	public uint    price ;
	public byte    limitLV ;

	bool bSubMessageFlag = false;

	public override int GetID() { return nMsgID; }
	public override string GetName() { return "XXP_LINEPANGPANG_V3_DailyBonusInfoToC"; }
	public override int GetLength()
	{
		int length = 0;
		// When the sub-message flag is set, the ID is neither counted, written nor read, so the
		// writer and the reader must agree on the flag.
		if ( !bSubMessageFlag ) length += Serializer.GetIntLength( nMsgID );

		length += Serializer.GetIntLength( errCode );
		length += Serializer.GetUIntLength( remainFreeSec );
		length += Serializer.GetUIntLength( price );
		length += Serializer.GetByteLength( limitLV );
		return length;
	}

	public override void Save(System.IO.BinaryWriter stream)
	{
		if ( !bSubMessageFlag ) stream.Write( IPAddress.HostToNetworkOrder( nMsgID ) );

		Serializer.SaveInt( stream, errCode );
		Serializer.SaveUInt( stream, remainFreeSec );
		Serializer.SaveUInt( stream, price );
		Serializer.SaveByte( stream, limitLV );
	}

	public override void Load(System.IO.BinaryReader stream)
	{
		if ( !bSubMessageFlag )
		{
			int nID = IPAddress.NetworkToHostOrder( stream.ReadInt32() );
			if ( nID != nMsgID ) throw new XDR.XDRException("XXP_LINEPANGPANG_V3_DailyBonusInfoToC.Load() - Invalid message identifier");
		}

		errCode = Serializer.LoadInt( stream );
		remainFreeSec = Serializer.LoadUInt( stream );
		price = Serializer.LoadUInt( stream );
		limitLV = Serializer.LoadByte( stream );
	}

	public XXP_LINEPANGPANG_V3_DailyBonusInfoToC()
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
