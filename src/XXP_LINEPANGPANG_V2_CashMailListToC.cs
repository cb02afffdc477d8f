/*
 * Packs a list of cash mail entries into one message: an optional big-endian message ID, a
 * four-byte big-endian count, then each entry through the serializer's nested-message calls.
 * GetLength, Save and Load must agree on that layout, because a reader learns where the list ends
 * only from the count.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using XDR;
using XDR.Translator;

public sealed class XXP_LINEPANGPANG_V2_CashMailListToC : XDR.IMessage
{
   /** the write/load function doesn't write/read message ID if this flag is true */
   bool bSubMessageFlag;
   public const int nMsgID = 166146090;
   public List<XXP_LINEPANGPANG_V2_CashMailInfo> mailList = new List<XXP_LINEPANGPANG_V2_CashMailInfo>();

   public XXP_LINEPANGPANG_V2_CashMailListToC() { bSubMessageFlag = false; }
   public override int GetID() { return nMsgID; }
   public override string GetName() { return "XXP_LINEPANGPANG_V2_CashMailListToC"; }

   public override int GetLength()
   {
      int nLength = 0;
      if (!bSubMessageFlag) nLength += Serializer.GetIntLength(nMsgID);
      // Four bytes for the count, which Save writes as a raw int; with the sub-message flag set
      // and an empty list the total is just 4.
      nLength += 4;
      foreach (XXP_LINEPANGPANG_V2_CashMailInfo msg in mailList) nLength += Serializer.GetMessageLength(msg);
      return nLength;
   }

   public override void Save(BinaryWriter stream)
   {
      if (!bSubMessageFlag) stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
      stream.Write(IPAddress.HostToNetworkOrder(mailList.Count));
      foreach (XXP_LINEPANGPANG_V2_CashMailInfo msg in mailList) Serializer.SaveMessage(stream, msg);
   }

   public override void Load(BinaryReader stream)
   {
      if (!bSubMessageFlag && IPAddress.NetworkToHostOrder(stream.ReadInt32()) != nMsgID)
         throw new XDRException("XXP_LINEPANGPANG_V2_CashMailListToC.Load() - Invalid message identifier");
      // The list is cleared only after the ID check passes, so a wrong ID leaves the old list
      // intact; a count of zero or below leaves it empty.
      mailList.Clear();
      int _count_mailList = IPAddress.NetworkToHostOrder(stream.ReadInt32());
      for (int i = 0; i < _count_mailList; i++)
      {
         XXP_LINEPANGPANG_V2_CashMailInfo msg = new XXP_LINEPANGPANG_V2_CashMailInfo();
         Serializer.LoadMessage(stream, msg);
         mailList.Add(msg);
      }
   }

   public override void SetSubMessageFlag(bool bSubMessageFlag) { this.bSubMessageFlag = bSubMessageFlag; }
   public override bool GetSubMessageFlag() { return bSubMessageFlag; }
}
