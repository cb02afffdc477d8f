/*
 * Carries an error code, a game-item switch and a list of inventory values, and converts them to
 * and from a binary stream. The list is written as a count followed by its items. GetLength, Save
 * and Load must therefore keep the same field order and the same count-then-items layout. When
 * bSubMessageFlag is set, the leading message identifier is left out on both write and read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using XDR;
using XDR.Translator;

/// <summary>
/// XXP_LINEPANGPANG_V2_MainPlayStartToC
/// </summary>
public sealed class XXP_LINEPANGPANG_V2_MainPlayStartToC : XDR.IMessage {
	public const int nMsgID = 152840762;
	
    private bool bSubMessageFlag;
	//using or not.
	
	public int errCode;
	public bool enableGameItem;
	public List<ushort> inventory = new List<ushort>();

	public XXP_LINEPANGPANG_V2_MainPlayStartToC() {
		bSubMessageFlag = false;
	}

    public override int GetID()
    {
        return nMsgID;
    }

    public override string GetName()
    {
        return "XXP_LINEPANGPANG_V2_MainPlayStartToC";
    }

	public override int GetLength() {
		int nLength = 0;
		if (!bSubMessageFlag)
			nLength += Serializer.GetIntLength(nMsgID);
		nLength += Serializer.GetIntLength(errCode);
		nLength += Serializer.GetBooleanLength(enableGameItem);
		// The inventory count is written as a raw int by BinaryWriter rather than through
		// Serializer, so it always takes 4 bytes. For three items this part adds 4 plus three
		// GetUShortLength results.
		nLength += 4;
		foreach (ushort item in inventory)
			nLength += Serializer.GetUShortLength(item);
		return nLength;
	}

	public override void Save(BinaryWriter stream) {
		if (!bSubMessageFlag)
			stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
		Serializer.SaveInt(stream, errCode);
		Serializer.SaveBoolean(stream, enableGameItem);
		stream.Write(IPAddress.HostToNetworkOrder(inventory.Count));
		foreach (ushort item in inventory)
			Serializer.SaveUShort(stream, item);
	}
	
	public override void Load(BinaryReader stream) {
		int chk;
		
		if (!bSubMessageFlag)
		{
			chk = IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if (chk != nMsgID)
				throw new XDRException("XXP_LINEPANGPANG_V2_MainPlayStartToC.Load() - Invalid message identifier");
		}
		errCode = Serializer.LoadInt(stream);
		enableGameItem = Serializer.LoadBoolean(stream);
		// Clearing first stops a reused instance from appending to items left by an earlier Load.
		inventory.Clear();
		int inventoryCount = IPAddress.NetworkToHostOrder(stream.ReadInt32());
		for (int inventoryIdx = 0 ; inventoryIdx < inventoryCount ; inventoryIdx++)
		{
			ushort item = Serializer.LoadUShort(stream);
			inventory.Add(item);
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
