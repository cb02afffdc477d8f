/*
 * Carries a list of cash item records as a 4-byte element count followed by each record, written
 * with Serializer.SaveMessage. Save writes the count first and then the records in list order.
 * Load reads them back in that order into fresh objects. GetLength sums the same pieces, including
 * the optional message ID.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using XDR;
using XDR.Translator;

public sealed class XXP_LINEPANGPANG_CashShopToC : XDR.IMessage
{
   /** the write/load function doesn't write/read message ID if this flag is true */
   bool bSubMessageFlag;
   public const int nMsgID = 214532186;
   public List<XXP_LINEPANGPANG_CashItemInfo> saleCashItemList = new List<XXP_LINEPANGPANG_CashItemInfo>();

   public XXP_LINEPANGPANG_CashShopToC() { bSubMessageFlag = false; }
   public override int GetID() { return nMsgID; }
   public override string GetName() { return "XXP_LINEPANGPANG_CashShopToC"; }

   public override int GetLength()
   {
      int nLength = 0;
      if (!bSubMessageFlag) nLength += Serializer.GetIntLength(nMsgID);
      // The count is written with BinaryWriter.Write(int), which always takes 4 bytes, so its size
      // is a constant rather than a Serializer call.
      nLength += 4;
      foreach (XXP_LINEPANGPANG_CashItemInfo msg in saleCashItemList) nLength += Serializer.GetMessageLength(msg);
      return nLength;
   }

   public override void Save(BinaryWriter stream)
   {
      if (!bSubMessageFlag) stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
      // Example: two records give 4 bytes holding 2 in network order, then record one, then record
      // two.
      stream.Write(IPAddress.HostToNetworkOrder(saleCashItemList.Count));
      foreach (XXP_LINEPANGPANG_CashItemInfo msg in saleCashItemList) Serializer.SaveMessage(stream, msg);
   }

   public override void Load(BinaryReader stream)
   {
      if (!bSubMessageFlag && IPAddress.NetworkToHostOrder(stream.ReadInt32()) != nMsgID)
         throw new XDRException("XXP_LINEPANGPANG_CashShopToC.Load() - Invalid message identifier");
      // Clearing first keeps a second Load on the same object from appending to the records of an
      // earlier call.
      saleCashItemList.Clear();
      // The count is read as a signed int. Zero or a negative value skips the loop and leaves the
      // list empty.
      int _count_saleCashItemList = IPAddress.NetworkToHostOrder(stream.ReadInt32());
      for (int i = 0; i < _count_saleCashItemList; i++)
      {
         // Each element gets its own new object, so list entries share no state.
         XXP_LINEPANGPANG_CashItemInfo msg = new XXP_LINEPANGPANG_CashItemInfo();
         Serializer.LoadMessage(stream, msg);
         saleCashItemList.Add(msg);
      }
   }

   public override void SetSubMessageFlag(bool bSubMessageFlag) { this.bSubMessageFlag = bSubMessageFlag; }
   public override bool GetSubMessageFlag() { return bSubMessageFlag; }
}
