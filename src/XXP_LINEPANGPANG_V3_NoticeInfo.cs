/*
 * Message describing one notice: a sequence number, game number, display order, type, and UTF-8
 * title, content and URL strings. GetLength, Save and Load walk the fields in the same order, so a
 * new field must go into all three at the same position. The leading message ID is included only
 * when the sub-message flag is clear.
 */
using System.IO;
using System.Net;

using XDR;
using XDR.Translator;

public sealed class XXP_LINEPANGPANG_V3_NoticeInfo : IMessage
{
	public const int nMsgID = 22371738; 

	public long    llNoticeSeq ;
	public int     nGameNo ;
	public int     nOrders ;		// 공지 랜더링 순서
	public int     nNoticeType ;
	public string  strTitle ;
	public string  strContent ;
	public string  strUrl ;

	bool bSubMessageFlag = false;

	public override int GetID() { return nMsgID; }
	public override string GetName() { return "XXP_LINEPANGPANG_V3_NoticeInfo"; }
	public override int GetLength()
	{
		int length = 0;
		if ( !bSubMessageFlag ) length += Serializer.GetIntLength( nMsgID );

		length += Serializer.GetLongLength( llNoticeSeq );
		length += Serializer.GetIntLength( nGameNo );
		length += Serializer.GetIntLength( nOrders );
		length += Serializer.GetIntLength( nNoticeType );
		// String lengths depend on the encoding name passed in, which must match the one Save and
		// Load use.
		length += Serializer.GetStringLength( strTitle, "utf-8" );
		length += Serializer.GetStringLength( strContent, "utf-8" );
		length += Serializer.GetStringLength( strUrl, "utf-8" );
		return length;
	}

	public override void Save(System.IO.BinaryWriter stream)
	{
		if ( !bSubMessageFlag ) stream.Write( IPAddress.HostToNetworkOrder( nMsgID ) );

		Serializer.SaveLong( stream, llNoticeSeq );
		Serializer.SaveInt( stream, nGameNo );
		Serializer.SaveInt( stream, nOrders );
		Serializer.SaveInt( stream, nNoticeType );
		Serializer.SaveString( stream, strTitle, "utf-8" );
		Serializer.SaveString( stream, strContent, "utf-8" );
		Serializer.SaveString( stream, strUrl, "utf-8" );
	}

	public override void Load(System.IO.BinaryReader stream)
	{
		if ( !bSubMessageFlag )
		{
			int nID = IPAddress.NetworkToHostOrder( stream.ReadInt32() );
			// Load throws XDRException when the first Int32, converted from network order, differs
			// from nMsgID; with the sub-message flag set, no ID is read at all.
			if ( nID != nMsgID ) throw new XDR.XDRException("XXP_LINEPANGPANG_V3_NoticeInfo.Load() - Invalid message identifier");
		}

		llNoticeSeq = Serializer.LoadLong( stream );
		nGameNo = Serializer.LoadInt( stream );
		nOrders = Serializer.LoadInt( stream );
		nNoticeType = Serializer.LoadInt( stream );
		strTitle = Serializer.LoadString( stream, "utf-8" );
		strContent = Serializer.LoadString( stream, "utf-8" );
		strUrl = Serializer.LoadString( stream, "utf-8" );
	}

	/// <summary>
	/// New instances start with the ID included; SetSubMessageFlag changes this and must be set the
	/// same way for both the writer and the reader.
	/// </summary>
	public XXP_LINEPANGPANG_V3_NoticeInfo()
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
