/*
 * Converts a request of two longs and a uint, userNo, friendUserNo and friendIndex, to and from a
 * binary stream. Save writes the identifier in network byte order unless the sub-message flag is
 * set, then the fields. Load mirrors that and throws XDRException if the leading value differs
 * from nMsgID, and GetLength counts the same items in the same way.
 */
using System.IO;
using System.Net;
using XDR;
using XDR.Translator;

public sealed class XXP_LINEPANGPANG_ShareLevelUpToS : XDR.IMessage
{
   /** the write/load function doesn't write/read message ID if this flag is true */
   bool bSubMessageFlag;
   public const int nMsgID = 72396762;
   public long userNo;
   public long friendUserNo;
   public uint friendIndex;

   public XXP_LINEPANGPANG_ShareLevelUpToS() { bSubMessageFlag = false; }
   public override int GetID() { return nMsgID; }
   public override string GetName() { return "XXP_LINEPANGPANG_ShareLevelUpToS"; }

   public override int GetLength()
   {
      int nLength = 0;
      if (!bSubMessageFlag) nLength += Serializer.GetIntLength(nMsgID);
      nLength += Serializer.GetLongLength(userNo);
      nLength += Serializer.GetLongLength(friendUserNo);
      nLength += Serializer.GetUIntLength(friendIndex);
      return nLength;
   }

   public override void Save(BinaryWriter stream)
   {
      if (!bSubMessageFlag) stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
      Serializer.SaveLong(stream, userNo);
      Serializer.SaveLong(stream, friendUserNo);
      Serializer.SaveUInt(stream, friendIndex);
   }

   public override void Load(BinaryReader stream)
   {
      // When the flag is set nothing is read or checked here, so the stream must already be
      // positioned at userNo.
      if (!bSubMessageFlag && IPAddress.NetworkToHostOrder(stream.ReadInt32()) != nMsgID)
         throw new XDRException("XXP_LINEPANGPANG_ShareLevelUpToS.Load() - Invalid message identifier");
      userNo = Serializer.LoadLong(stream);
      friendUserNo = Serializer.LoadLong(stream);
      friendIndex = Serializer.LoadUInt(stream);
   }

   public override void SetSubMessageFlag(bool bSubMessageFlag) { this.bSubMessageFlag = bSubMessageFlag; }
   public override bool GetSubMessageFlag() { return bSubMessageFlag; }
}
