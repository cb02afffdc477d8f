/*
 * Message returning a daily bonus spin result: an error code, result, cash, HP, an inventory list
 * and a level limit. Fields are measured, written and read in one fixed order. The message ID
 * comes first unless the sub-message flag is set. The inventory is sent as a count followed by
 * that many ushort values.
 */
using System;
using System.IO;
using System.Net;
using System.Collections.Generic;

using XDR;
using XDR.Translator;

public sealed class XXP_LINEPANGPANG_V3_DailyBonusSpinToC : IMessage
{
	public const int nMsgID = 48960586; 

	public int     errCode ;
	public byte    result ;
	public uint    cash ;
	public ushort  hp ;
	public List<ushort> inventory = new List<ushort>() ;
	public byte    limitLv ;

	bool bSubMessageFlag = false;

	public override int GetID() { return nMsgID; }
	public override string GetName() { return "XXP_LINEPANGPANG_V3_DailyBonusSpinToC"; }
	public override int GetLength()
	{
		int length = 0;
		if ( !bSubMessageFlag ) length += Serializer.GetIntLength( nMsgID );

		length += Serializer.GetIntLength( errCode );
		length += Serializer.GetByteLength( result );
		length += Serializer.GetUIntLength( cash );
		length += Serializer.GetUShortLength( hp );
		// The 4 bytes are the inventory count, written as a big-endian Int32 before the elements;
		// for example, three items add 4 plus three ushort lengths.
		length += 4;
		foreach ( ushort element in this.inventory ) length += Serializer.GetUShortLength( element );
		length += Serializer.GetByteLength( limitLv );
		return length;
	}

	public override void Save(System.IO.BinaryWriter stream)
	{
		if ( !bSubMessageFlag ) stream.Write( IPAddress.HostToNetworkOrder( nMsgID ) );

		Serializer.SaveInt( stream, errCode );
		Serializer.SaveByte( stream, result );
		Serializer.SaveUInt( stream, cash );
		Serializer.SaveUShort( stream, hp );
		// HostToNetworkOrder makes the count big-endian, which matches the NetworkToHostOrder read
		// in Load.
		stream.Write(IPAddress.HostToNetworkOrder(inventory.Count));
		foreach ( ushort element in this.inventory ) Serializer.SaveUShort( stream, element );
		Serializer.SaveByte( stream, limitLv );
	}

	public override void Load(System.IO.BinaryReader stream)
	{
		if ( !bSubMessageFlag )
		{
			int nID = IPAddress.NetworkToHostOrder( stream.ReadInt32() );
			if ( nID != nMsgID ) throw new XDR.XDRException("XXP_LINEPANGPANG_V3_DailyBonusSpinToC.Load() - Invalid message identifier");
		}

		errCode = Serializer.LoadInt( stream );
		result = Serializer.LoadByte( stream );
		cash = Serializer.LoadUInt( stream );
		hp = Serializer.LoadUShort( stream );
		// The list is cleared first, so loading into a reused instance replaces the inventory
		// rather than appending to it.
		this.inventory.Clear();
		// A zero or negative count leaves the list empty and goes straight to limitLv.
		for ( Int32 counter = IPAddress.NetworkToHostOrder( stream.ReadInt32() ); counter > 0; --counter )
		{
			ushort value = Serializer.LoadUShort( stream );
		this.inventory.Add( value );
		}
		limitLv = Serializer.LoadByte( stream );
	}

	public XXP_LINEPANGPANG_V3_DailyBonusSpinToC()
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
