/*
 * Frames a result message of eight scalar fields, errCode through doRestart, followed by a nested
 * XXP_LINEPANGPANG_MyInfo object. GetLength, Save and Load go through the fields in one fixed
 * order, and the nested object is handled as the final field by Serializer's message helpers. The
 * 4-byte big-endian nMsgID header leads the data only while bSubMessageFlag is false. Load throws
 * XDRException when that header differs from nMsgID.
 */
using System;
using System.IO;
using System.Net;
using XDR;
using XDR.Translator;
using XDR.Communication;

public sealed class XXP_LINEPANGPANG_V2_SinglePlayResultToC : IMessage
{
	public const int nMsgID = 210894522;
	
	private bool bSubMessageFlag;
	
	public int errCode;
	public uint score;
	public uint bonusScore;
	/// <summary>
	/// Only bonusScoreRate is a byte; itemBonusScoreRate is a uint, so the two rates take different
	/// Serializer calls and sizes.
	/// </summary>
	public byte bonusScoreRate;
	public uint itemBonusScore;
	public uint itemBonusScoreRate;
	public uint rewardExp;
	public uint bestScore;
	public bool doRestart;

	/// <summary>
	/// Created along with the instance so GetLength and Save have an object to work on. Load fills
	/// this same object rather than assigning a new one.
	/// </summary>
	public XXP_LINEPANGPANG_MyInfo myInfo = new XXP_LINEPANGPANG_MyInfo();
	
	public XXP_LINEPANGPANG_V2_SinglePlayResultToC()
	{
		bSubMessageFlag = false;
	}
	
	public override int GetID()
	{
		return nMsgID;
	}
	
	public override String GetName()
	{
		return "XXP_LINEPANGPANG_V2_SinglePlayResultToC";
	}
	
	public override int GetLength()
	{
		int len = 0;
		if(!bSubMessageFlag)
		{
			len += Serializer.GetIntLength(nMsgID);
		}
		
		len += Serializer.GetIntLength(errCode);
		len += Serializer.GetUIntLength(score);
		len += Serializer.GetUIntLength(bonusScore);
		len += Serializer.GetByteLength(bonusScoreRate);
		len += Serializer.GetUIntLength(itemBonusScore);
		len += Serializer.GetUIntLength(itemBonusScoreRate);
		len += Serializer.GetUIntLength(rewardExp);
		len += Serializer.GetUIntLength(bestScore);
		len += Serializer.GetBooleanLength(doRestart);
		len += Serializer.GetMessageLength(myInfo);
		return len;
	}
	
	public override void Save(System.IO.BinaryWriter stream)
	{
		if(!bSubMessageFlag)
		{
			stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
		}
		
		Serializer.SaveInt(stream, errCode);
		Serializer.SaveUInt(stream, score);
		Serializer.SaveUInt(stream, bonusScore);
		Serializer.SaveByte(stream, bonusScoreRate);
		Serializer.SaveUInt(stream, itemBonusScore);
		Serializer.SaveUInt(stream, itemBonusScoreRate);
		Serializer.SaveUInt(stream, rewardExp);
		Serializer.SaveUInt(stream, bestScore);
		Serializer.SaveBoolean(stream, doRestart);
		// Written last, after doRestart, and Load reads it last as well, so any new field must
		// keep the same position in all three methods.
		Serializer.SaveMessage(stream, myInfo);
	}
	
	public override void Load(System.IO.BinaryReader stream)
	{
		if(!bSubMessageFlag)
		{
			int messageId = IPAddress.NetworkToHostOrder(stream.ReadInt32());
			if(messageId != nMsgID)
			{
				throw new XDRException("XXP_LINEPANGPANG_V2_SinglePlayResultToC.Load() - Invalid message identifier");
			}
		}
		
		errCode = Serializer.LoadInt(stream);
		score = Serializer.LoadUInt(stream);
		bonusScore = Serializer.LoadUInt(stream);
		bonusScoreRate = Serializer.LoadByte(stream);
		itemBonusScore = Serializer.LoadUInt(stream);
		itemBonusScoreRate = Serializer.LoadUInt(stream);
		rewardExp = Serializer.LoadUInt(stream);
		bestScore = Serializer.LoadUInt(stream);
		doRestart = Serializer.LoadBoolean(stream);
		Serializer.LoadMessage(stream, myInfo);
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
