/*
 * Carries a list of game shop item records as a 4-byte big-endian count followed by each record
 * through Serializer.SaveMessage. Load reads that count, then builds that many new records with
 * Serializer.LoadMessage. GetLength sums the same count size and per-record lengths.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using XDR;
using XDR.Translator;

public sealed class XXP_LINEPANGPANG_GameItemShopToC : XDR.IMessage
{
   /** the write/load function doesn't write/read message ID if this flag is true */
   bool bSubMessageFlag;
   public const int nMsgID = 15999546;
   public List<XXP_LINEPANGPANG_GameItemInfo> saleGameItemList = new List<XXP_LINEPANGPANG_GameItemInfo>();

   public XXP_LINEPANGPANG_GameItemShopToC() { bSubMessageFlag = false; }
   public override int GetID() { return nMsgID; }
   public override string GetName() { return "XXP_LINEPANGPANG_GameItemShopToC"; }

   public override int GetLength()
   {
      int nLength = 0;
      if (!bSubMessageFlag) nLength += Serializer.GetIntLength(nMsgID);
      // 4 bytes for the count, which BinaryWriter.Write(int) always writes at that size.
      nLength += 4;
      foreach (XXP_LINEPANGPANG_GameItemInfo msg in saleGameItemList) nLength += Serializer.GetMessageLength(msg);
      return nLength;
   }

   public override void Save(BinaryWriter stream)
   {
      if (!bSubMessageFlag) stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
      // Written before the records because Load needs the count up front.
      stream.Write(IPAddress.HostToNetworkOrder(saleGameItemList.Count));
      // Example: with 2 items, the stream holds the count 2 in network order followed by each
      // item's bytes in list order.
      foreach (XXP_LINEPANGPANG_GameItemInfo msg in saleGameItemList) Serializer.SaveMessage(stream, msg);
   }

   public override void Load(BinaryReader stream)
   {
      // The check precedes Clear, so on a mismatch saleGameItemList keeps its current contents.
      if (!bSubMessageFlag && IPAddress.NetworkToHostOrder(stream.ReadInt32()) != nMsgID)
         throw new XDRException("XXP_LINEPANGPANG_GameItemShopToC.Load() - Invalid message identifier");
      // Without clearing, a reused object would keep items from a previous Load.
      saleGameItemList.Clear();
      // A signed read; zero or a negative count leaves the list empty.
      int _count_saleGameItemList = IPAddress.NetworkToHostOrder(stream.ReadInt32());
      for (int i = 0; i < _count_saleGameItemList; i++)
      {
         XXP_LINEPANGPANG_GameItemInfo msg = new XXP_LINEPANGPANG_GameItemInfo();
         Serializer.LoadMessage(stream, msg);
         saleGameItemList.Add(msg);
      }
   }

   public override void SetSubMessageFlag(bool bSubMessageFlag) { this.bSubMessageFlag = bSubMessageFlag; }
   public override bool GetSubMessageFlag() { return bSubMessageFlag; }
}
