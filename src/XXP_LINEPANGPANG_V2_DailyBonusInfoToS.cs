/*
 * Frames a single signed 64-bit userNo as a binary message. The big-endian nMsgID header comes
 * first when bSubMessageFlag is false. GetLength sizes the same items that Save writes, and Load
 * reads them back in the same order.
 */
using System;
using System.IO;
using System.Net;
using XDR;
using XDR.Translator;
using XDR.Communication;

public sealed class XXP_LINEPANGPANG_V2_DailyBonusInfoToS : IMessage
{
	public const int nMsgID = 211569130;
	
	private bool bSubMessageFlag;
	
	public long userNo;
	
	public XXP_LINEPANGPANG_V2_DailyBonusInfoToS()
	{
		bSubMessageFlag = false;
	}
	
	public override int GetID()
	{
		return nMsgID;
	}
	
	public override String GetName()
	{
		return "XXP_LINEPANGPANG_V2_DailyBonusInfoToS";
	}
	
	public override int GetLength()
	{
		int len = 0;
		if(!bSubMessageFlag)
		{
			len += Serializer.GetIntLength(nMsgID);
		}
		
		len += Serializer.GetLongLength(userNo);
		return len;
	}
	
	public override void Save(System.IO.BinaryWriter stream)
	{
		if(!bSubMessageFlag)
		{
			stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
		}
		
		Serializer.SaveLong(stream, userNo);
	}
	
	public override void Load(System.IO.BinaryReader stream)
	{
		if(!bSubMessageFlag)
		{
			int messageId = IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if(messageId != nMsgID)
			{
				// Thrown after the four ID bytes are consumed but before userNo is read, so userNo
				// keeps whatever value it had.
				throw new XDRException("XXP_LINEPANGPANG_V2_DailyBonusInfoToS.Load() - Invalid message identifier");
			}
		}
		
		userNo = Serializer.LoadLong(stream);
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
