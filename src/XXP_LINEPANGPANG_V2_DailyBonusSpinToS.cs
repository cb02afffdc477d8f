/*
 * Frames a single unsigned 64-bit userNo as a binary message, with the same structure as
 * DailyBonusInfoToS apart from its own nMsgID and the ulong type of userNo. The 4-byte big-endian
 * ID header is written and checked only while bSubMessageFlag is false.
 */
using System;
using System.IO;
using System.Net;
using XDR;
using XDR.Translator;
using XDR.Communication;

public sealed class XXP_LINEPANGPANG_V2_DailyBonusSpinToS : IMessage
{
	public const int nMsgID = 243935498;
	
	private bool bSubMessageFlag;
	
	public ulong userNo;
	
	public XXP_LINEPANGPANG_V2_DailyBonusSpinToS()
	{
		bSubMessageFlag = false;
	}
	
	public override int GetID()
	{
		return nMsgID;
	}
	
	public override String GetName()
	{
		return "XXP_LINEPANGPANG_V2_DailyBonusSpinToS";
	}
	
	public override int GetLength()
	{
		int len = 0;
		if(!bSubMessageFlag)
		{
			len += Serializer.GetIntLength(nMsgID);
		}
		
		len += Serializer.GetULongLength(userNo);
		return len;
	}
	
	public override void Save(System.IO.BinaryWriter stream)
	{
		if(!bSubMessageFlag)
		{
			stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
		}
		
		// GetLength, Save and Load all use the ULong variants for userNo, so a change to its type
		// must touch all three.
		Serializer.SaveULong(stream, userNo);
	}
	
	public override void Load(System.IO.BinaryReader stream)
	{
		if(!bSubMessageFlag)
		{
			int messageId = IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if(messageId != nMsgID)
			{
				throw new XDRException("XXP_LINEPANGPANG_V2_DailyBonusSpinToS.Load() - Invalid message identifier");
			}
		}
		
		userNo = Serializer.LoadULong(stream);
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
