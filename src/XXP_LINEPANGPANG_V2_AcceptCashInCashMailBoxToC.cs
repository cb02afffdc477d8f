/*
 * Serializes a reply of three uint fields, mailIndex, newMailCount and cash, to and from a binary
 * stream. Save and Load put the optional identifier first and then the three fields in that order.
 * GetLength totals the same items, and SetSubMessageFlag removes the identifier from all three
 * methods together.
 */
using System.IO;
using System.Net;
using XDR;
using XDR.Translator;

public sealed class XXP_LINEPANGPANG_V2_AcceptCashInCashMailBoxToC : XDR.IMessage
{
   /** the write/load function doesn't write/read message ID if this flag is true */
   bool bSubMessageFlag;
   public const int nMsgID = 98385626;
   public uint mailIndex;
   public uint newMailCount;
   public uint cash;

   public XXP_LINEPANGPANG_V2_AcceptCashInCashMailBoxToC() { bSubMessageFlag = false; }
   public override int GetID() { return nMsgID; }
   public override string GetName() { return "XXP_LINEPANGPANG_V2_AcceptCashInCashMailBoxToC"; }

   public override int GetLength()
   {
      int nLength = 0;
      if (!bSubMessageFlag) nLength += Serializer.GetIntLength(nMsgID);
      nLength += Serializer.GetUIntLength(mailIndex);
      nLength += Serializer.GetUIntLength(newMailCount);
      nLength += Serializer.GetUIntLength(cash);
      return nLength;
   }

   public override void Save(BinaryWriter stream)
   {
      if (!bSubMessageFlag) stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
      // All three fields share the uint type, so a reordering here that is not mirrored in Load
      // would not fail; it would silently swap the values.
      Serializer.SaveUInt(stream, mailIndex);
      Serializer.SaveUInt(stream, newMailCount);
      Serializer.SaveUInt(stream, cash);
   }

   public override void Load(BinaryReader stream)
   {
      // Any identifier other than nMsgID stops the read with XDRException, leaving all three
      // fields as they were.
      if (!bSubMessageFlag && IPAddress.NetworkToHostOrder(stream.ReadInt32()) != nMsgID)
         throw new XDRException("XXP_LINEPANGPANG_V2_AcceptCashInCashMailBoxToC.Load() - Invalid message identifier");
      mailIndex = Serializer.LoadUInt(stream);
      newMailCount = Serializer.LoadUInt(stream);
      cash = Serializer.LoadUInt(stream);
   }

   public override void SetSubMessageFlag(bool bSubMessageFlag) { this.bSubMessageFlag = bSubMessageFlag; }
   public override bool GetSubMessageFlag() { return bSubMessageFlag; }
}
