/*
 * Holds one rare item's code, type and price and converts them to and from a binary stream. Save
 * writes the fields in a fixed order, Load reads them back in that same order, and GetLength adds
 * up the size Save produces. bSubMessageFlag decides whether a leading identifier is part of the
 * data. The writer and the reader must agree on it, or every later field is read from the wrong
 * offset.
 */
using System.IO;
using System.Net;
using XDR;
using XDR.Translator;

/// <summary>
/// XXP_LINEPANGPANG_RareItemInfo
/// </summary>
public sealed class XXP_LINEPANGPANG_RareItemInfo : XDR.IMessage {
	public const int nMsgID = 107388986;
	
    private bool bSubMessageFlag;
	//using or not.
	
	public long itemCode;
	public byte itemType;
	public uint price;

	public XXP_LINEPANGPANG_RareItemInfo() {
		bSubMessageFlag = false;
	}

    public override int GetID()
    {
        return nMsgID;
    }

    public override string GetName()
    {
        return "XXP_LINEPANGPANG_RareItemInfo";
    }

	public override int GetLength() {
		int nLength = 0;
		if (!bSubMessageFlag)
			nLength += Serializer.GetIntLength(nMsgID);
		nLength += Serializer.GetLongLength(itemCode);
		nLength += Serializer.GetByteLength(itemType);
		nLength += Serializer.GetUIntLength(price);
		return nLength;
	}

	public override void Save(BinaryWriter stream) {
		if (!bSubMessageFlag)
			stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
		Serializer.SaveLong(stream, itemCode);
		Serializer.SaveByte(stream, itemType);
		Serializer.SaveUInt(stream, price);
	}
	
	public override void Load(BinaryReader stream) {
		int chk;
		
		if (!bSubMessageFlag)
		{
			chk = IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if (chk != nMsgID)
				throw new XDRException("XXP_LINEPANGPANG_RareItemInfo.Load() - Invalid message identifier");
		}
		itemCode = Serializer.LoadLong(stream);
		itemType = Serializer.LoadByte(stream);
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
