/*
 * Carries a user number plus two lists, item codes to buy and inventory entries to use, and
 * converts them to and from a binary stream. Each list is written as a 4-byte big-endian count
 * followed by its items. The two lists come one after the other, so Load relies on each count to
 * find where the next list starts. GetLength, Save and Load must keep the same order, and
 * bSubMessageFlag toggles the leading identifier in all three.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using XDR;
using XDR.Translator;

/// <summary>
/// XXP_LINEPANGPANG_V2_SinglePlayStartToS
/// </summary>
public sealed class XXP_LINEPANGPANG_V2_SinglePlayStartToS : XDR.IMessage {
	public const int nMsgID = 211649898;
	
    private bool bSubMessageFlag;
	//using or not.
	
	public long userNo;
	public List<long> buyGameItemCodeList = new List<long>();
	public List<byte> useInventoryItemList = new List<byte>();

	public XXP_LINEPANGPANG_V2_SinglePlayStartToS() {
		bSubMessageFlag = false;
	}

    public override int GetID()
    {
        return nMsgID;
    }

    public override string GetName()
    {
        return "XXP_LINEPANGPANG_V2_SinglePlayStartToS";
    }

	public override int GetLength() {
		int nLength = 0;
		if (!bSubMessageFlag)
			nLength += Serializer.GetIntLength(nMsgID);
		nLength += Serializer.GetLongLength(userNo);
		// Each of the two count prefixes takes a fixed 4 bytes. With two codes and one inventory
		// entry, the lists add 4 + 2 × GetLongLength plus 4 + 1 × GetByteLength.
		nLength += 4;
		foreach (long item in buyGameItemCodeList)
			nLength += Serializer.GetLongLength(item);
		nLength += 4;
		foreach (byte item in useInventoryItemList)
			nLength += Serializer.GetByteLength(item);
		return nLength;
	}

	public override void Save(BinaryWriter stream) {
		if (!bSubMessageFlag)
			stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
		Serializer.SaveLong(stream, userNo);
		stream.Write(IPAddress.HostToNetworkOrder(buyGameItemCodeList.Count));
		foreach (long item in buyGameItemCodeList)
			Serializer.SaveLong(stream, item);
		stream.Write(IPAddress.HostToNetworkOrder(useInventoryItemList.Count));
		foreach (byte item in useInventoryItemList)
			Serializer.SaveByte(stream, item);
	}
	
	public override void Load(BinaryReader stream) {
		int chk;
		
		if (!bSubMessageFlag)
		{
			chk = IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if (chk != nMsgID)
				throw new XDRException("XXP_LINEPANGPANG_V2_SinglePlayStartToS.Load() - Invalid message identifier");
		}
		userNo = Serializer.LoadLong(stream);
		// Both lists are cleared before reading so that a reused instance holds only the data just
		// loaded.
		buyGameItemCodeList.Clear();
		int buyGameItemCodeListCount = IPAddress.NetworkToHostOrder(stream.ReadInt32());
		for (int buyGameItemCodeListIdx = 0 ; buyGameItemCodeListIdx < buyGameItemCodeListCount ; buyGameItemCodeListIdx++)
		{
			long item = Serializer.LoadLong(stream);
			buyGameItemCodeList.Add(item);
		}
		useInventoryItemList.Clear();
		int useInventoryItemListCount = IPAddress.NetworkToHostOrder(stream.ReadInt32());
		for (int useInventoryItemListIdx = 0 ; useInventoryItemListIdx < useInventoryItemListCount ; useInventoryItemListIdx++)
		{
			byte item = Serializer.LoadByte(stream);
			useInventoryItemList.Add(item);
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
