/*
 * Defines binary messages, one class per message: a single-play start and result, each in two
 * directions, plus a daily-bonus info message carrying only a user number. Each class keeps one
 * contract across three methods: GetLength sums the sizes of what Save writes, Save writes the
 * fields in a fixed order, and Load reads them back in that same order into the existing instance.
 * Adding, removing or reordering a field therefore means changing all three together. Unless
 * bSubMessageFlag is set, every message starts with its nMsgID as a big-endian 32-bit int, which
 * Load checks before reading any field.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using XDR.Translator;
public sealed class XXP_LINEPANGPANG_V3_SinglePlayStartToS : XDR.IMessage
{
	/// <summary>
	/// Save writes this value as the header, and Load rejects any stream whose first int differs
	/// from it.
	/// </summary>
	public const int nMsgID = 161318250;
	/// <summary>
	/// When true, the message is treated as embedded in another. GetLength, Save and Load then all
	/// skip the ID header, so writer and reader must agree on this flag or every later field is
	/// read out of step.
	/// </summary>
	private bool bSubMessageFlag;
	public long userNo;
	public List<long> buyGameItemCodeList;
	public List<byte> useInventoryItemList;
	/// <summary>
	/// Both lists start empty rather than null, because GetLength and Save iterate them and Load
	/// calls Clear on them.
	/// </summary>
	public XXP_LINEPANGPANG_V3_SinglePlayStartToS()
	{
		this.bSubMessageFlag = false;
		this.buyGameItemCodeList = new List<long>();
		this.useInventoryItemList = new List<byte>();
	}
	public override int GetID()
	{
		return nMsgID;
	}
	public override string GetName()
	{
		return "XXP_LINEPANGPANG_V3_SinglePlayStartToS";
	}
	public override int GetLength()
	{
		int nLength = 0;
		if (!this.bSubMessageFlag)
		{
			nLength += Serializer.GetIntLength(nMsgID);
		}
		nLength += Serializer.GetLongLength(this.userNo);
		// Counts the 4-byte element count that Save writes before the list, so an empty list still
		// adds 4. For example, two item codes and three inventory bytes give header + userNo + 4 +
		// two long lengths + 4 + three byte lengths.
		nLength += 4;
		foreach (long current in this.buyGameItemCodeList)
		{
			nLength += Serializer.GetLongLength(current);
		}
		nLength += 4;
		foreach (byte current in this.useInventoryItemList)
		{
			nLength += Serializer.GetByteLength(current);
		}
		return nLength;
	}
	public override void Save(BinaryWriter stream)
	{
		if (!this.bSubMessageFlag)
		{
			// BinaryWriter writes ints little-endian, so HostToNetworkOrder makes the 4-byte
			// header big-endian, and Load reverses it with NetworkToHostOrder.
			stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
		}
		Serializer.SaveLong(stream, this.userNo);
		// The count bypasses Serializer and is written as exactly 4 big-endian bytes, matching the
		// fixed 4 added in GetLength and the ReadInt32 in Load.
		stream.Write(IPAddress.HostToNetworkOrder(this.buyGameItemCodeList.Count));
		foreach (long current in this.buyGameItemCodeList)
		{
			Serializer.SaveLong(stream, current);
		}
		stream.Write(IPAddress.HostToNetworkOrder(this.useInventoryItemList.Count));
		foreach (byte current in this.useInventoryItemList)
		{
			Serializer.SaveByte(stream, current);
		}
	}
	public override void Load(BinaryReader stream)
	{
		if (!this.bSubMessageFlag)
		{
			// A header mismatch throws before any field of this instance is touched, so a failed
			// Load leaves the previous values in place.
			int msgID = IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if (msgID != nMsgID)
			{
				throw new XDR.XDRException("XXP_LINEPANGPANG_V3_SinglePlayStartToS.Load() - Invalid message identifier");
			}
		}
		this.userNo = Serializer.LoadLong(stream);
		// Load fills this instance in place, and clearing first makes a repeated Load replace the
		// list rather than append to it.
		this.buyGameItemCodeList.Clear();
		// A count of zero or any negative value skips the loop and leaves the list empty. A count
		// larger than the data left in the stream fails in the middle of the read, with the list
		// already partly filled.
		int buyGameItemCodeListCount = IPAddress.NetworkToHostOrder(stream.ReadInt32());
		for (int i = 0; i < buyGameItemCodeListCount; i++)
		{
			long item = Serializer.LoadLong(stream);
			this.buyGameItemCodeList.Add(item);
		}
		// Like the first list, this one is cleared before reading so a reused object holds only
		// the newly loaded bytes.
		this.useInventoryItemList.Clear();
		int useInventoryItemListCount = IPAddress.NetworkToHostOrder(stream.ReadInt32());
		for (int j = 0; j < useInventoryItemListCount; j++)
		{
			byte item = Serializer.LoadByte(stream);
			this.useInventoryItemList.Add(item);
		}
	}
	public override void SetSubMessageFlag(bool bSubMessageFlag)
	{
		this.bSubMessageFlag = bSubMessageFlag;
	}
	public override bool GetSubMessageFlag()
	{
		return this.bSubMessageFlag;
	}
}
public sealed class XXP_LINEPANGPANG_V3_SinglePlayStartToC : XDR.IMessage
{
	public const int nMsgID = 114463834;
	private bool bSubMessageFlag;
	public int errCode;
	public uint gameSeq;
	public bool isEnoughHP;
	public ushort hp;
	public ushort remainSec;
	public uint cash;
	public bool enableRareItem;
	/// <summary>
	/// The nested message is built in the constructor because Load passes this same instance to
	/// Serializer.LoadMessage to be filled, rather than assigning a new one.
	/// </summary>
	public XXP_LINEPANGPANG_RareItemInfo rareItemInfo;
	public XXP_LINEPANGPANG_V3_SinglePlayStartToC()
	{
		this.bSubMessageFlag = false;
		this.rareItemInfo = new XXP_LINEPANGPANG_RareItemInfo();
	}
	public override int GetID()
	{
		return nMsgID;
	}
	public override string GetName()
	{
		return "XXP_LINEPANGPANG_V3_SinglePlayStartToC";
	}
	public override int GetLength()
	{
		int nLength = 0;
		if (!this.bSubMessageFlag)
		{
			nLength += Serializer.GetIntLength(nMsgID);
		}
		// The terms follow the same order as the writes in Save, ending with the nested message's
		// length from Serializer.GetMessageLength.
		return nLength + Serializer.GetIntLength(this.errCode) + Serializer.GetUIntLength(this.gameSeq) + Serializer.GetBooleanLength(this.isEnoughHP) + Serializer.GetUShortLength(this.hp) + Serializer.GetUShortLength(this.remainSec) + Serializer.GetUIntLength(this.cash) + Serializer.GetBooleanLength(this.enableRareItem) + Serializer.GetMessageLength(this.rareItemInfo);
	}
	public override void Save(BinaryWriter stream)
	{
		if (!this.bSubMessageFlag)
		{
			stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
		}
		// The fields go out in this order: errCode, gameSeq, isEnoughHP, hp, remainSec, cash,
		// enableRareItem, then the nested rareItemInfo. Load below must read them in exactly this
		// sequence.
		Serializer.SaveInt(stream, this.errCode);
		Serializer.SaveUInt(stream, this.gameSeq);
		Serializer.SaveBoolean(stream, this.isEnoughHP);
		Serializer.SaveUShort(stream, this.hp);
		Serializer.SaveUShort(stream, this.remainSec);
		Serializer.SaveUInt(stream, this.cash);
		Serializer.SaveBoolean(stream, this.enableRareItem);
		// rareItemInfo is written whatever enableRareItem holds, so the reader always expects the
		// nested message to be present.
		Serializer.SaveMessage(stream, this.rareItemInfo);
	}
	public override void Load(BinaryReader stream)
	{
		if (!this.bSubMessageFlag)
		{
			int msgID = IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if (msgID != nMsgID)
			{
				throw new XDR.XDRException("XXP_LINEPANGPANG_V3_SinglePlayStartToC.Load() - Invalid message identifier");
			}
		}
		this.errCode = Serializer.LoadInt(stream);
		this.gameSeq = Serializer.LoadUInt(stream);
		this.isEnoughHP = Serializer.LoadBoolean(stream);
		this.hp = Serializer.LoadUShort(stream);
		this.remainSec = Serializer.LoadUShort(stream);
		this.cash = Serializer.LoadUInt(stream);
		this.enableRareItem = Serializer.LoadBoolean(stream);
		// The nested message is read into the existing rareItemInfo object, so a caller holding a
		// reference to it sees the new values.
		Serializer.LoadMessage(stream, this.rareItemInfo);
	}
	public override void SetSubMessageFlag(bool bSubMessageFlag)
	{
		this.bSubMessageFlag = bSubMessageFlag;
	}
	public override bool GetSubMessageFlag()
	{
		return this.bSubMessageFlag;
	}
}
public sealed class XXP_TELRERO_V3_SinglePlayResultToS : XDR.IMessage
{
	public const int nMsgID = 213165594;
	private bool bSubMessageFlag;
	public long userNo;
	public uint gameSeq;
	public uint score;
	public XXP_TELRERO_V3_SinglePlayResultToS()
	{
		this.bSubMessageFlag = false;
	}
	public override int GetID()
	{
		return nMsgID;
	}
	public override string GetName()
	{
		return "XXP_TELRERO_V3_SinglePlayResultToS";
	}
	public override int GetLength()
	{
		int nLength = 0;
		if (!this.bSubMessageFlag)
		{
			nLength += Serializer.GetIntLength(nMsgID);
		}
		// Without the header, the length is one long and two uints, matching the three writes in
		// Save.
		return nLength + Serializer.GetLongLength(this.userNo) + Serializer.GetUIntLength(this.gameSeq) + Serializer.GetUIntLength(this.score);
	}
	public override void Save(BinaryWriter stream)
	{
		if (!this.bSubMessageFlag)
		{
			stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
		}
		// userNo, gameSeq and score are written in this order, and Load reads them in the same
		// order.
		Serializer.SaveLong(stream, this.userNo);
		Serializer.SaveUInt(stream, this.gameSeq);
		Serializer.SaveUInt(stream, this.score);
	}
	public override void Load(BinaryReader stream)
	{
		if (!this.bSubMessageFlag)
		{
			int msgID = IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if (msgID != nMsgID)
			{
				throw new XDR.XDRException("XXP_TELRERO_V3_SinglePlayResultToS.Load() - Invalid message identifier");
			}
		}
		this.userNo = Serializer.LoadLong(stream);
		this.gameSeq = Serializer.LoadUInt(stream);
		this.score = Serializer.LoadUInt(stream);
	}
	public override void SetSubMessageFlag(bool bSubMessageFlag)
	{
		this.bSubMessageFlag = bSubMessageFlag;
	}
	public override bool GetSubMessageFlag()
	{
		return this.bSubMessageFlag;
	}
}
public sealed class XXP_LINEPANGPANG_V3_SinglePlayResultToC : XDR.IMessage
{
	public const int nMsgID = 213157770;
	private bool bSubMessageFlag;
	public int errCode;
	public uint score;
	public uint bonusScore;
	/// <summary>
	/// bonusScoreRate is the only rate stored as a single byte, while the other rate fields are
	/// uint, so its length, save and load calls must all stay byte-typed.
	/// </summary>
	public byte bonusScoreRate;
	public uint itemBonusScore;
	public uint itemBonusScoreRate;
	public uint rareItemBonusScore;
	public uint rareItemBonusScoreRate;
	public uint rewardExp;
	public uint bestScore;
	public bool doRestart;
	/// <summary>
	/// Like rareItemInfo in the start reply, myInfo is created up front so Load can fill it in
	/// place.
	/// </summary>
	public XXP_LINEPANGPANG_MyInfo myInfo;
	public XXP_LINEPANGPANG_V3_SinglePlayResultToC()
	{
		this.bSubMessageFlag = false;
		this.myInfo = new XXP_LINEPANGPANG_MyInfo();
	}
	public override int GetID()
	{
		return nMsgID;
	}
	public override string GetName()
	{
		return "XXP_LINEPANGPANG_V3_SinglePlayResultToC";
	}
	public override int GetLength()
	{
		int nLength = 0;
		if (!this.bSubMessageFlag)
		{
			nLength += Serializer.GetIntLength(nMsgID);
		}
		// The terms mirror Save's order: errCode, the score and bonus fields, rewardExp,
		// bestScore, doRestart, then the nested myInfo length.
		return nLength + Serializer.GetIntLength(this.errCode) + Serializer.GetUIntLength(this.score) + Serializer.GetUIntLength(this.bonusScore) + Serializer.GetByteLength(this.bonusScoreRate) + Serializer.GetUIntLength(this.itemBonusScore) + Serializer.GetUIntLength(this.itemBonusScoreRate) + Serializer.GetUIntLength(this.rareItemBonusScore) + Serializer.GetUIntLength(this.rareItemBonusScoreRate) + Serializer.GetUIntLength(this.rewardExp) + Serializer.GetUIntLength(this.bestScore) + Serializer.GetBooleanLength(this.doRestart) + Serializer.GetMessageLength(this.myInfo);
	}
	public override void Save(BinaryWriter stream)
	{
		if (!this.bSubMessageFlag)
		{
			stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
		}
		Serializer.SaveInt(stream, this.errCode);
		Serializer.SaveUInt(stream, this.score);
		Serializer.SaveUInt(stream, this.bonusScore);
		Serializer.SaveByte(stream, this.bonusScoreRate);
		Serializer.SaveUInt(stream, this.itemBonusScore);
		Serializer.SaveUInt(stream, this.itemBonusScoreRate);
		Serializer.SaveUInt(stream, this.rareItemBonusScore);
		Serializer.SaveUInt(stream, this.rareItemBonusScoreRate);
		Serializer.SaveUInt(stream, this.rewardExp);
		Serializer.SaveUInt(stream, this.bestScore);
		Serializer.SaveBoolean(stream, this.doRestart);
		Serializer.SaveMessage(stream, this.myInfo);
	}
	public override void Load(BinaryReader stream)
	{
		if (!this.bSubMessageFlag)
		{
			int msgID = IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if (msgID != nMsgID)
			{
				throw new XDR.XDRException("XXP_LINEPANGPANG_V3_SinglePlayResultToC.Load() - Invalid message identifier");
			}
		}
		// The reads must follow Save exactly. For example, swapping score and bonusScore here
		// would load each into the other's field without any error, since both are uint.
		this.errCode = Serializer.LoadInt(stream);
		this.score = Serializer.LoadUInt(stream);
		this.bonusScore = Serializer.LoadUInt(stream);
		this.bonusScoreRate = Serializer.LoadByte(stream);
		this.itemBonusScore = Serializer.LoadUInt(stream);
		this.itemBonusScoreRate = Serializer.LoadUInt(stream);
		this.rareItemBonusScore = Serializer.LoadUInt(stream);
		this.rareItemBonusScoreRate = Serializer.LoadUInt(stream);
		this.rewardExp = Serializer.LoadUInt(stream);
		this.bestScore = Serializer.LoadUInt(stream);
		this.doRestart = Serializer.LoadBoolean(stream);
		Serializer.LoadMessage(stream, this.myInfo);
	}
	public override void SetSubMessageFlag(bool bSubMessageFlag)
	{
		this.bSubMessageFlag = bSubMessageFlag;
	}
	public override bool GetSubMessageFlag()
	{
		return this.bSubMessageFlag;
	}
}
/// <summary>
/// The smallest message in this set: apart from the optional header, its body is only the user
/// number.
/// </summary>
public sealed class XXP_LINEPANGPANG_V3_DailyBonusInfoToS : XDR.IMessage
{
	public const int nMsgID = 229329386;
	private bool bSubMessageFlag;
	public long userNo;
	public XXP_LINEPANGPANG_V3_DailyBonusInfoToS()
	{
		this.bSubMessageFlag = false;
	}
	public override int GetID()
	{
		return nMsgID;
	}
	public override string GetName()
	{
		return "XXP_LINEPANGPANG_V3_DailyBonusInfoToS";
	}
	public override int GetLength()
	{
		int nLength = 0;
		if (!this.bSubMessageFlag)
		{
			nLength += Serializer.GetIntLength(nMsgID);
		}
		// With the header, the length is GetIntLength for the ID plus GetLongLength for userNo. As
		// a sub-message, only the userNo term remains.
		return nLength + Serializer.GetLongLength(this.userNo);
	}
	public override void Save(BinaryWriter stream)
	{
		if (!this.bSubMessageFlag)
		{
			stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
		}
		Serializer.SaveLong(stream, this.userNo);
	}
	public override void Load(BinaryReader stream)
	{
		if (!this.bSubMessageFlag)
		{
			int msgID = IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if (msgID != nMsgID)
			{
				throw new XDR.XDRException("XXP_LINEPANGPANG_V3_DailyBonusInfoToS.Load() - Invalid message identifier");
			}
		}
		// This single read is the whole body, so the instance is fully loaded once the header
		// check passes and userNo is read.
		this.userNo = Serializer.LoadLong(stream);
	}
	public override void SetSubMessageFlag(bool bSubMessageFlag)
	{
		this.bSubMessageFlag = bSubMessageFlag;
	}
	public override bool GetSubMessageFlag()
	{
		return this.bSubMessageFlag;
	}
}
