/*
 * Frames a reply holding errCode, result, cash, hp and a list of ushort inventory entries. The
 * scalars go through Serializer in a fixed order shared by GetLength, Save and Load. The list is
 * sent as a 4-byte big-endian count followed by one entry per item. The ID header is present
 * unless bSubMessageFlag is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using XDR;
using XDR.Translator;
using XDR.Communication;

public sealed class XXP_LINEPANGPANG_V2_DailyBonusSpinToC : IMessage
{
	public const int nMsgID = 155773546;
	
	private bool bSubMessageFlag;
	
	public int errCode;
	public byte result;
	public uint cash;
	public ushort hp;
	public List<ushort> inventory = new List<ushort>();
	
	public XXP_LINEPANGPANG_V2_DailyBonusSpinToC()
	{
		bSubMessageFlag = false;
	}
	
	public override int GetID()
	{
		return nMsgID;
	}
	
	public override String GetName()
	{
		return "XXP_LINEPANGPANG_V2_DailyBonusSpinToC";
	}
	
	public override int GetLength()
	{
		int len = 0;
		if(!bSubMessageFlag)
		{
			len += Serializer.GetIntLength(nMsgID);
		}
		
		len += Serializer.GetIntLength(errCode);
		len += Serializer.GetByteLength(result);
		len += Serializer.GetUIntLength(cash);
		len += Serializer.GetUShortLength(hp);
		// Counts the 4-byte length prefix that Save writes before the entries. For three entries,
		// the list adds 4 plus three GetUShortLength values.
		len += sizeof(int);
		foreach(ushort value in inventory)
		{
			len += Serializer.GetUShortLength(value);
		}
		return len;
	}
	
	public override void Save(System.IO.BinaryWriter stream)
	{
		if(!bSubMessageFlag)
		{
			stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
		}
		
		Serializer.SaveInt(stream, errCode);
		Serializer.SaveByte(stream, result);
		Serializer.SaveUInt(stream, cash);
		Serializer.SaveUShort(stream, hp);
		stream.Write(IPAddress.HostToNetworkOrder(inventory.Count));
		for(int i = 0; i < inventory.Count; i++)
		{
			Serializer.SaveUShort(stream, inventory[i]);
		}
	}
	
	public override void Load(System.IO.BinaryReader stream)
	{
		if(!bSubMessageFlag)
		{
			int messageId = IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if(messageId != nMsgID)
			{
				throw new XDRException("XXP_LINEPANGPANG_V2_DailyBonusSpinToC.Load() - Invalid message identifier");
			}
		}
		
		errCode = Serializer.LoadInt(stream);
		result = Serializer.LoadByte(stream);
		cash = Serializer.LoadUInt(stream);
		hp = Serializer.LoadUShort(stream);
		// Cleared first so a reused instance holds only the entries of the message just read, not
		// old ones plus new.
		inventory.Clear();
		// A zero or negative count leaves the loop unrun and the list empty.
		int len = IPAddress.NetworkToHostOrder(stream.ReadInt32());
		for(int i = 0; i < len; i++)
		{
			ushort value = Serializer.LoadUShort(stream);
			inventory.Add(value);
		}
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
