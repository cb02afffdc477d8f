/*
 * Carries seven numeric fields of mixed width (int, uint and ushort) as one XDR message.
 * GetLength, Save and Load walk the fields in the same fixed order, with the optional identifier
 * first. Each of the three methods must be edited together whenever a field is added, removed or
 * retyped. Load checks the identifier only when the sub-message flag is clear.
 */
using System.IO;
using System.Net;
using XDR;
using XDR.Translator;

public sealed class XXP_LINEPANGPANG_MyInfo : XDR.IMessage
{
   /** the write/load function doesn't write/read message ID if this flag is true */
   bool bSubMessageFlag;
   public const int nMsgID = 229425114;
   public int lv;
   public uint expRate;
   public uint playCount;
   public ushort hp;
   public ushort remainSec;
   public uint cash;
   public int newMailCount;

   public XXP_LINEPANGPANG_MyInfo() { bSubMessageFlag = false; }
   public override int GetID() { return nMsgID; }
   public override string GetName() { return "XXP_LINEPANGPANG_MyInfo"; }

   public override int GetLength()
   {
      int nLength = 0;
      if (!bSubMessageFlag) nLength += Serializer.GetIntLength(nMsgID);
      // The per-field sizes come from the Serializer helper for each type, so a field switched
      // between int, uint and ushort must change here, in Save and in Load together.
      nLength += Serializer.GetIntLength(lv);
      nLength += Serializer.GetUIntLength(expRate);
      nLength += Serializer.GetUIntLength(playCount);
      nLength += Serializer.GetUShortLength(hp);
      nLength += Serializer.GetUShortLength(remainSec);
      nLength += Serializer.GetUIntLength(cash);
      nLength += Serializer.GetIntLength(newMailCount);
      return nLength;
   }

   public override void Save(BinaryWriter stream)
   {
      if (!bSubMessageFlag) stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
      Serializer.SaveInt(stream, lv);
      Serializer.SaveUInt(stream, expRate);
      Serializer.SaveUInt(stream, playCount);
      Serializer.SaveUShort(stream, hp);
      Serializer.SaveUShort(stream, remainSec);
      Serializer.SaveUInt(stream, cash);
      Serializer.SaveInt(stream, newMailCount);
   }

   public override void Load(BinaryReader stream)
   {
      if (!bSubMessageFlag && IPAddress.NetworkToHostOrder(stream.ReadInt32()) != nMsgID)
         throw new XDRException("XXP_LINEPANGPANG_MyInfo.Load() - Invalid message identifier");
      lv = Serializer.LoadInt(stream);
      expRate = Serializer.LoadUInt(stream);
      playCount = Serializer.LoadUInt(stream);
      // The two ushort reads sit between uint reads; reading either with a different width would
      // shift every later field.
      hp = Serializer.LoadUShort(stream);
      remainSec = Serializer.LoadUShort(stream);
      cash = Serializer.LoadUInt(stream);
      newMailCount = Serializer.LoadInt(stream);
   }

   public override void SetSubMessageFlag(bool bSubMessageFlag) { this.bSubMessageFlag = bSubMessageFlag; }
   public override bool GetSubMessageFlag() { return bSubMessageFlag; }
}
