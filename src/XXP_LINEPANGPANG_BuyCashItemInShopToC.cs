/*
 * Holds cash and buyCount, two unsigned 4-byte values written big-endian after the ID unless the
 * flag is set. Load checks the ID and then reads them in the same order.
 */
using System.IO;
using System.Net;
using XDR;
using XDR.Translator;

public sealed class XXP_LINEPANGPANG_BuyCashItemInShopToC : XDR.IMessage
{
   /** the write/load function doesn't write/read message ID if this flag is true */
   bool bSubMessageFlag;
   public const int nMsgID = 39812954;
   public uint cash;
   public uint buyCount;

   public XXP_LINEPANGPANG_BuyCashItemInShopToC() { bSubMessageFlag = false; }
   public override int GetID() { return nMsgID; }
   public override string GetName() { return "XXP_LINEPANGPANG_BuyCashItemInShopToC"; }

   public override int GetLength()
   {
      int nLength = 0;
      // The size is 4 + 4 + 4 = 12 bytes standalone and 8 nested.
      if (!bSubMessageFlag) nLength += Serializer.GetIntLength(nMsgID);
      nLength += Serializer.GetUIntLength(cash);
      nLength += Serializer.GetUIntLength(buyCount);
      return nLength;
   }

   public override void Save(BinaryWriter stream)
   {
      if (!bSubMessageFlag) stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
      // SaveUInt passes the value through an int cast, so a cash above int.MaxValue still goes out
      // as its own four bytes and LoadUInt restores it. An unset cash writes 00 00 00 00.
      Serializer.SaveUInt(stream, cash);
      Serializer.SaveUInt(stream, buyCount);
   }

   public override void Load(BinaryReader stream)
   {
      if (!bSubMessageFlag && IPAddress.NetworkToHostOrder(stream.ReadInt32()) != nMsgID)
         throw new XDRException("XXP_LINEPANGPANG_BuyCashItemInShopToC.Load() - Invalid message identifier");
      cash = Serializer.LoadUInt(stream);
      buyCount = Serializer.LoadUInt(stream);
   }

   public override void SetSubMessageFlag(bool bSubMessageFlag) { this.bSubMessageFlag = bSubMessageFlag; }
   public override bool GetSubMessageFlag() { return bSubMessageFlag; }
}
