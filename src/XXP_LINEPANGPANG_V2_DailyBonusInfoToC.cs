/*
 * Carries a reply of three fields, errCode, remainFreeSec and price, as a framed binary message.
 * GetLength, Save and Load walk these fields in the same order, so a field that is added or moved
 * must change in all three at once. The bSubMessageFlag field decides whether a leading message ID
 * is written and checked.
 */
using System;
using System.IO;
using System.Net;
using XDR;
using XDR.Translator;
using XDR.Communication;

public sealed class XXP_LINEPANGPANG_V2_DailyBonusInfoToC : IMessage
{
	public const int nMsgID = 193385130;
	
	/// <summary>
	/// False by default, so a fresh instance frames itself with nMsgID. Set it through
	/// SetSubMessageFlag before calling GetLength, Save or Load, since all three read it.
	/// </summary>
	private bool bSubMessageFlag;
	
	public int errCode;
	public uint remainFreeSec;
	public uint price;
	
	public XXP_LINEPANGPANG_V2_DailyBonusInfoToC()
	{
		bSubMessageFlag = false;
	}
	
	public override int GetID()
	{
		return nMsgID;
	}
	
	public override String GetName()
	{
		return "XXP_LINEPANGPANG_V2_DailyBonusInfoToC";
	}
	
	public override int GetLength()
	{
		int len = 0;
		if(!bSubMessageFlag)
		{
			len += Serializer.GetIntLength(nMsgID);
		}
		
		len += Serializer.GetIntLength(errCode);
		len += Serializer.GetUIntLength(remainFreeSec);
		len += Serializer.GetUIntLength(price);
		return len;
	}
	
	public override void Save(System.IO.BinaryWriter stream)
	{
		if(!bSubMessageFlag)
		{
			// HostToNetworkOrder puts the 32-bit ID in big-endian byte order, and Load reverses it
			// with NetworkToHostOrder before comparing.
			stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
		}
		
		Serializer.SaveInt(stream, errCode);
		Serializer.SaveUInt(stream, remainFreeSec);
		Serializer.SaveUInt(stream, price);
	}
	
	public override void Load(System.IO.BinaryReader stream)
	{
		if(!bSubMessageFlag)
		{
			int messageId = IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if(messageId != nMsgID)
			{
				throw new XDRException("XXP_LINEPANGPANG_V2_DailyBonusInfoToC.Load() - Invalid message identifier");
			}
		}
		
		errCode = Serializer.LoadInt(stream);
		remainFreeSec = Serializer.LoadUInt(stream);
		price = Serializer.LoadUInt(stream);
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
