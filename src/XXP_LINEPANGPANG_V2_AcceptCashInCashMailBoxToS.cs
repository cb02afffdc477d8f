/*
 * Converts a request of userNo, mailIndex and mailID to and from a binary stream, with an optional
 * big-endian identifier in front. The layout alternates long, uint and long. GetLength, Save and
 * Load must all follow it, since the uint between the two longs decides where mailID starts.
 */
using System.IO;
using System.Net;
using XDR;
using XDR.Translator;

public sealed class XXP_LINEPANGPANG_V2_AcceptCashInCashMailBoxToS : XDR.IMessage
{
   /** the write/load function doesn't write/read message ID if this flag is true */
   bool bSubMessageFlag;
   /// <summary>
   /// It differs from the constant in the matching ToC class, so Load of one rejects a stream
   /// holding the other.
   /// </summary>
   public const int nMsgID = 98392074;
   public long userNo;
   public uint mailIndex;
   public long mailID;

   public XXP_LINEPANGPANG_V2_AcceptCashInCashMailBoxToS() { bSubMessageFlag = false; }
   public override int GetID() { return nMsgID; }
   public override string GetName() { return "XXP_LINEPANGPANG_V2_AcceptCashInCashMailBoxToS"; }

   public override int GetLength()
   {
      int nLength = 0;
      if (!bSubMessageFlag) nLength += Serializer.GetIntLength(nMsgID);
      nLength += Serializer.GetLongLength(userNo);
      nLength += Serializer.GetUIntLength(mailIndex);
      nLength += Serializer.GetLongLength(mailID);
      return nLength;
   }

   public override void Save(BinaryWriter stream)
   {
      if (!bSubMessageFlag) stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
      Serializer.SaveLong(stream, userNo);
      Serializer.SaveUInt(stream, mailIndex);
      Serializer.SaveLong(stream, mailID);
   }

   public override void Load(BinaryReader stream)
   {
      if (!bSubMessageFlag && IPAddress.NetworkToHostOrder(stream.ReadInt32()) != nMsgID)
         throw new XDRException("XXP_LINEPANGPANG_V2_AcceptCashInCashMailBoxToS.Load() - Invalid message identifier");
      // Reads mirror Save exactly: long, then uint, then long; reading mailIndex with any other
      // helper would shift the start of mailID.
      userNo = Serializer.LoadLong(stream);
      mailIndex = Serializer.LoadUInt(stream);
      mailID = Serializer.LoadLong(stream);
   }

   public override void SetSubMessageFlag(bool bSubMessageFlag) { this.bSubMessageFlag = bSubMessageFlag; }
   public override bool GetSubMessageFlag() { return bSubMessageFlag; }
}
