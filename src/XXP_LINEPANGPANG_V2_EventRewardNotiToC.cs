/*
 * Frames a notice carrying type, hp, cash, a ushort inventory list and a UTF-8 message string.
 * GetLength, Save and Load share one field order. The list is written as a 4-byte big-endian count
 * plus its entries, and the string comes last, so it is read only after the whole list. The
 * leading nMsgID is included unless bSubMessageFlag is set.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using XDR;
using XDR.Translator;
using XDR.Communication;

public sealed class XXP_LINEPANGPANG_V2_EventRewardNotiToC : IMessage
{
	public const int nMsgID = 195205242;
	
	private bool bSubMessageFlag;
	
	public int type;
	public ushort hp;
	public uint cash;
	public List<ushort> inventory = new List<ushort>();
	public String message;
	
	public XXP_LINEPANGPANG_V2_EventRewardNotiToC()
	{
		bSubMessageFlag = false;
	}
	
	public override int GetID()
	{
		return nMsgID;
	}
	
	public override String GetName()
	{
		return "XXP_LINEPANGPANG_V2_EventRewardNotiToC";
	}
	
	public override int GetLength()
	{
		int len = 0;
		if(!bSubMessageFlag)
		{
			len += Serializer.GetIntLength(nMsgID);
		}
		
		len += Serializer.GetIntLength(type);
		len += Serializer.GetUShortLength(hp);
		len += Serializer.GetUIntLength(cash);
		// The 4-byte count prefix for the inventory list, matching the int that Save writes before
		// the entries.
		len += sizeof(int);
		foreach(ushort value in inventory)
		{
			len += Serializer.GetUShortLength(value);
		}
		// Uses the same "utf-8" encoding name as SaveString and LoadString, so the size agrees
		// with the bytes written.
		len += Serializer.GetStringLength(message, "utf-8");
		return len;
	}
	
	public override void Save(System.IO.BinaryWriter stream)
	{
		if(!bSubMessageFlag)
		{
			stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
		}
		
		Serializer.SaveInt(stream, type);
		Serializer.SaveUShort(stream, hp);
		Serializer.SaveUInt(stream, cash);
		stream.Write(IPAddress.HostToNetworkOrder(inventory.Count));
		for(int i = 0; i < inventory.Count; i++)
		{
			Serializer.SaveUShort(stream, inventory[i]);
		}
		Serializer.SaveString(stream, message, "utf-8");
	}
	
	public override void Load(System.IO.BinaryReader stream)
	{
		if(!bSubMessageFlag)
		{
			int messageId = IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if(messageId != nMsgID)
			{
				throw new XDRException("XXP_LINEPANGPANG_V2_EventRewardNotiToC.Load() - Invalid message identifier");
			}
		}
		
		type = Serializer.LoadInt(stream);
		hp = Serializer.LoadUShort(stream);
		cash = Serializer.LoadUInt(stream);
		// Clears old entries first, so loading into a reused instance replaces the list rather
		// than extending it.
		inventory.Clear();
		int len = IPAddress.NetworkToHostOrder(stream.ReadInt32());
		for(int i = 0; i < len; i++)
		{
			ushort value = Serializer.LoadUShort(stream);
			inventory.Add(value);
		}
		message = Serializer.LoadString(stream, "utf-8");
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
