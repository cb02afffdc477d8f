/*
 * Encodes one purchasable item record as a long code followed by two unsigned ints, with the
 * message ID in front when the sub-message flag is off. GetLength, Save and Load follow the same
 * field order. The record is nested inside the HP shop list message.
 */
using System.IO;
using System.Net;
using XDR;
using XDR.Translator;

public sealed class XXP_LINEPANGPANG_HPItemInfo : XDR.IMessage
{
   /** the write/load function doesn't write/read message ID if this flag is true */
   bool bSubMessageFlag;
   public const int nMsgID = 203947034;
   public long itemCode;
   public uint count;
   public uint price_cash;

   public XXP_LINEPANGPANG_HPItemInfo() { bSubMessageFlag = false; }
   public override int GetID() { return nMsgID; }
   public override string GetName() { return "XXP_LINEPANGPANG_HPItemInfo"; }

   public override int GetLength()
   {
      int nLength = 0;
      // One term per written piece: the conditional ID, then each field's Serializer length.
      if (!bSubMessageFlag) nLength += Serializer.GetIntLength(nMsgID);
      nLength += Serializer.GetLongLength(itemCode);
      nLength += Serializer.GetUIntLength(count);
      nLength += Serializer.GetUIntLength(price_cash);
      return nLength;
   }

   public override void Save(BinaryWriter stream)
   {
      if (!bSubMessageFlag) stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
      Serializer.SaveLong(stream, itemCode);
      // count and price_cash share the UInt type, so reordering them in Save or Load alone would
      // swap their values without any error.
      Serializer.SaveUInt(stream, count);
      Serializer.SaveUInt(stream, price_cash);
   }

   public override void Load(BinaryReader stream)
   {
      // A wrong ID throws before itemCode is assigned, so the object keeps its prior data.
      if (!bSubMessageFlag && IPAddress.NetworkToHostOrder(stream.ReadInt32()) != nMsgID)
         throw new XDRException("XXP_LINEPANGPANG_HPItemInfo.Load() - Invalid message identifier");
      itemCode = Serializer.LoadLong(stream);
      count = Serializer.LoadUInt(stream);
      price_cash = Serializer.LoadUInt(stream);
   }

   public override void SetSubMessageFlag(bool bSubMessageFlag) { this.bSubMessageFlag = bSubMessageFlag; }
   public override bool GetSubMessageFlag() { return bSubMessageFlag; }
}
