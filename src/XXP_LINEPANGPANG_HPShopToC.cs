/*
 * Carries a list of HP item records as a 4-byte count followed by each record through the
 * Serializer's message helpers. Save and Load share the count-then-records order. GetLength adds
 * the optional ID, the fixed count size and each record's length.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using XDR;
using XDR.Translator;

public sealed class XXP_LINEPANGPANG_HPShopToC : XDR.IMessage
{
   /** the write/load function doesn't write/read message ID if this flag is true */
   bool bSubMessageFlag;
   public const int nMsgID = 24122794;
   public List<XXP_LINEPANGPANG_HPItemInfo> saleHPItemList = new List<XXP_LINEPANGPANG_HPItemInfo>();

   public XXP_LINEPANGPANG_HPShopToC() { bSubMessageFlag = false; }
   public override int GetID() { return nMsgID; }
   public override string GetName() { return "XXP_LINEPANGPANG_HPShopToC"; }

   public override int GetLength()
   {
      int nLength = 0;
      if (!bSubMessageFlag) nLength += Serializer.GetIntLength(nMsgID);
      // The count is an int passed to BinaryWriter.Write, which is always 4 bytes.
      nLength += 4;
      foreach (XXP_LINEPANGPANG_HPItemInfo msg in saleHPItemList) nLength += Serializer.GetMessageLength(msg);
      return nLength;
   }

   public override void Save(BinaryWriter stream)
   {
      if (!bSubMessageFlag) stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
      // Example: an empty list writes only the ID and 4 bytes holding 0, and Load then leaves
      // saleHPItemList empty.
      stream.Write(IPAddress.HostToNetworkOrder(saleHPItemList.Count));
      foreach (XXP_LINEPANGPANG_HPItemInfo msg in saleHPItemList) Serializer.SaveMessage(stream, msg);
   }

   public override void Load(BinaryReader stream)
   {
      if (!bSubMessageFlag && IPAddress.NetworkToHostOrder(stream.ReadInt32()) != nMsgID)
         throw new XDRException("XXP_LINEPANGPANG_HPShopToC.Load() - Invalid message identifier");
      // Cleared after the ID check so a successful Load holds only this stream's items.
      saleHPItemList.Clear();
      // Negative or zero counts skip the loop entirely.
      int _count_saleHPItemList = IPAddress.NetworkToHostOrder(stream.ReadInt32());
      for (int i = 0; i < _count_saleHPItemList; i++)
      {
         // A new record per entry, so no two list entries are the same object.
         XXP_LINEPANGPANG_HPItemInfo msg = new XXP_LINEPANGPANG_HPItemInfo();
         Serializer.LoadMessage(stream, msg);
         saleHPItemList.Add(msg);
      }
   }

   public override void SetSubMessageFlag(bool bSubMessageFlag) { this.bSubMessageFlag = bSubMessageFlag; }
   public override bool GetSubMessageFlag() { return bSubMessageFlag; }
}
