/*
 * Reports a level-up to the client as three unsigned values and a flag: lv, lvUpBonusRate,
 * lvUpRewardCash and unlockDailyBonus. A big-endian message ID leads them unless the sub-message
 * flag is set. GetLength, Save and Load all walk the four fields in this declared order.
 */
using System.IO;
using System.Net;
using XDR;
using XDR.Translator;

public sealed class XXP_LINEPANGPANG_V3_SinglePlayLvUpResultToC : XDR.IMessage
{
   /** the write/load function doesn't write/read message ID if this flag is true */
   bool bSubMessageFlag;
   public const int nMsgID = 263181642;
   public uint lv;
   public uint lvUpBonusRate;
   public uint lvUpRewardCash;
   public bool unlockDailyBonus;

   public XXP_LINEPANGPANG_V3_SinglePlayLvUpResultToC() { bSubMessageFlag = false; }
   public override int GetID() { return nMsgID; }
   public override string GetName() { return "XXP_LINEPANGPANG_V3_SinglePlayLvUpResultToC"; }

   public override int GetLength()
   {
      int nLength = 0;
      if (!bSubMessageFlag) nLength += Serializer.GetIntLength(nMsgID);
      nLength += Serializer.GetUIntLength(lv);
      nLength += Serializer.GetUIntLength(lvUpBonusRate);
      nLength += Serializer.GetUIntLength(lvUpRewardCash);
      // The boolean's size closes the sum, matching its last place in Save and Load.
      nLength += Serializer.GetBooleanLength(unlockDailyBonus);
      return nLength;
   }

   public override void Save(BinaryWriter stream)
   {
      if (!bSubMessageFlag) stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
      Serializer.SaveUInt(stream, lv);
      Serializer.SaveUInt(stream, lvUpBonusRate);
      Serializer.SaveUInt(stream, lvUpRewardCash);
      Serializer.SaveBoolean(stream, unlockDailyBonus);
   }

   public override void Load(BinaryReader stream)
   {
      // The ID is checked before any field is read; a mismatch throws XDRException and leaves the
      // previous values in place.
      if (!bSubMessageFlag && IPAddress.NetworkToHostOrder(stream.ReadInt32()) != nMsgID)
         throw new XDRException("XXP_LINEPANGPANG_V3_SinglePlayLvUpResultToC.Load() - Invalid message identifier");
      lv = Serializer.LoadUInt(stream);
      lvUpBonusRate = Serializer.LoadUInt(stream);
      lvUpRewardCash = Serializer.LoadUInt(stream);
      unlockDailyBonus = Serializer.LoadBoolean(stream);
   }

   public override void SetSubMessageFlag(bool bSubMessageFlag) { this.bSubMessageFlag = bSubMessageFlag; }
   public override bool GetSubMessageFlag() { return bSubMessageFlag; }
}
