/*
 * Message carrying a list of notices as NoticeInfo messages. On the wire it is the message ID
 * (unless flagged as a sub-message), then a big-endian Int32 count, then each notice through the
 * Serializer's message helpers.
 */
using System;
using System.IO;
using System.Net;
using System.Collections.Generic;

using XDR;
using XDR.Translator;

public sealed class XXP_LINEPANGPANG_V3_NoticeListToC : IMessage
{
	public const int nMsgID = 146067178; 

	public LinkedList<XXP_LINEPANGPANG_V3_NoticeInfo> noticeList = new LinkedList<XXP_LINEPANGPANG_V3_NoticeInfo>() ;

	bool bSubMessageFlag = false;

	public override int GetID() { return nMsgID; }
	public override string GetName() { return "XXP_LINEPANGPANG_V3_NoticeListToC"; }
	public override int GetLength()
	{
		int length = 0;
		if ( !bSubMessageFlag ) length += Serializer.GetIntLength( nMsgID );

		// Four bytes for the count written in Save; each element then adds whatever
		// Serializer.GetMessageLength reports for it.
		length += 4;
		foreach ( IMessage element in this.noticeList ) length += Serializer.GetMessageLength( element );
		return length;
	}

	public override void Save(System.IO.BinaryWriter stream)
	{
		if ( !bSubMessageFlag ) stream.Write( IPAddress.HostToNetworkOrder( nMsgID ) );

		stream.Write(IPAddress.HostToNetworkOrder(noticeList.Count));
		foreach ( IMessage element in this.noticeList ) Serializer.SaveMessage( stream, element );
	}

	public override void Load(System.IO.BinaryReader stream)
	{
		if ( !bSubMessageFlag )
		{
			int nID = IPAddress.NetworkToHostOrder( stream.ReadInt32() );
			if ( nID != nMsgID ) throw new XDR.XDRException("XXP_LINEPANGPANG_V3_NoticeListToC.Load() - Invalid message identifier");
		}

		// Clearing first makes Load replace any existing notices instead of appending to them.
		this.noticeList.Clear();
		for ( Int32 counter = IPAddress.NetworkToHostOrder( stream.ReadInt32() ); counter > 0; --counter )
		{
		        // Each entry gets a fresh NoticeInfo so no two list nodes share an instance, and
		        // AddLast keeps the entries in stream order.
		        XXP_LINEPANGPANG_V3_NoticeInfo value = new XXP_LINEPANGPANG_V3_NoticeInfo();
		        Serializer.LoadMessage( stream, value );
		        this.noticeList.AddLast( value );
		}
	}

	public XXP_LINEPANGPANG_V3_NoticeListToC()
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
