/*
 * Carries an error code, HP values, remaining seconds, cash and rare item data, and converts them
 * to and from a binary stream. Save and Load process the fields in one fixed order, ending with
 * the nested XXP_LINEPANGPANG_RareItemInfo. Serializer sizes, writes and reads that nested part.
 * bSubMessageFlag controls whether this message's own identifier leads the data.
 */
using System.IO;
using System.Net;
using XDR;
using XDR.Translator;

/// <summary>
/// XXP_LINEPANGPANG_V2_SinglePlayStartToC
/// </summary>
public sealed class XXP_LINEPANGPANG_V2_SinglePlayStartToC : XDR.IMessage {
	public const int nMsgID = 27004650;
	
    private bool bSubMessageFlag;
	//using or not.
	
	public int errCode;
	public bool isEnoughHP;
	public ushort hp;
	public ushort remainSec;
	public uint cash;
	public bool enableRareItem;
	/// <summary>
	/// The rare item object is created up front and is written and read whatever enableRareItem
	/// holds, so keep this field set to an object.
	/// </summary>
	public XXP_LINEPANGPANG_RareItemInfo rareItemInfo = new XXP_LINEPANGPANG_RareItemInfo();

	public XXP_LINEPANGPANG_V2_SinglePlayStartToC() {
		bSubMessageFlag = false;
	}

    public override int GetID()
    {
        return nMsgID;
    }

    public override string GetName()
    {
        return "XXP_LINEPANGPANG_V2_SinglePlayStartToC";
    }

	public override int GetLength() {
		int nLength = 0;
		if (!bSubMessageFlag)
			nLength += Serializer.GetIntLength(nMsgID);
		nLength += Serializer.GetIntLength(errCode);
		nLength += Serializer.GetBooleanLength(isEnoughHP);
		nLength += Serializer.GetUShortLength(hp);
		nLength += Serializer.GetUShortLength(remainSec);
		nLength += Serializer.GetUIntLength(cash);
		nLength += Serializer.GetBooleanLength(enableRareItem);
		nLength += Serializer.GetMessageLength(rareItemInfo);
		return nLength;
	}

	public override void Save(BinaryWriter stream) {
		if (!bSubMessageFlag)
			stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
		Serializer.SaveInt(stream, errCode);
		Serializer.SaveBoolean(stream, isEnoughHP);
		Serializer.SaveUShort(stream, hp);
		Serializer.SaveUShort(stream, remainSec);
		Serializer.SaveUInt(stream, cash);
		// enableRareItem is written before rareItemInfo, and Load reads them in the same order, so
		// the two lines must stay paired in both methods.
		Serializer.SaveBoolean(stream, enableRareItem);
		Serializer.SaveMessage(stream, rareItemInfo);
	}
	
	public override void Load(BinaryReader stream) {
		int chk;
		
		if (!bSubMessageFlag)
		{
			chk = IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if (chk != nMsgID)
				throw new XDRException("XXP_LINEPANGPANG_V2_SinglePlayStartToC.Load() - Invalid message identifier");
		}
		errCode = Serializer.LoadInt(stream);
		isEnoughHP = Serializer.LoadBoolean(stream);
		hp = Serializer.LoadUShort(stream);
		remainSec = Serializer.LoadUShort(stream);
		cash = Serializer.LoadUInt(stream);
		enableRareItem = Serializer.LoadBoolean(stream);
		Serializer.LoadMessage(stream, rareItemInfo);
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
