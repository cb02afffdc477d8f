/*
 * Serializes a request holding two longs and an int, userNo, friendUserNo and friendIndex, to and
 * from a binary stream. An optional big-endian identifier leads, and Load compares it against
 * nMsgID and throws XDRException on a mismatch before touching any field. GetLength sums exactly
 * the items Save writes, letting a caller size a buffer first.
 */
using System.IO;
using System.Net;
using XDR;
using XDR.Translator;

public sealed class XXP_LINEPANGPANG_ReqHPFriendToS : XDR.IMessage
{
   /** the write/load function doesn't write/read message ID if this flag is true */
   bool bSubMessageFlag;
   public const int nMsgID = 166056346;
   public long userNo;
   public long friendUserNo;
   public int friendIndex;

   public XXP_LINEPANGPANG_ReqHPFriendToS() { bSubMessageFlag = false; }
   public override int GetID() { return nMsgID; }
   public override string GetName() { return "XXP_LINEPANGPANG_ReqHPFriendToS"; }

   public override int GetLength()
   {
      int nLength = 0;
      if (!bSubMessageFlag) nLength += Serializer.GetIntLength(nMsgID);
      nLength += Serializer.GetLongLength(userNo);
      nLength += Serializer.GetLongLength(friendUserNo);
      nLength += Serializer.GetIntLength(friendIndex);
      return nLength;
   }

   public override void Save(BinaryWriter stream)
   {
      // Both longs come before the int; because userNo and friendUserNo share a type, swapping
      // them here without changing Load would not fail at read time but would exchange the two
      // values.
      if (!bSubMessageFlag) stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
      Serializer.SaveLong(stream, userNo);
      Serializer.SaveLong(stream, friendUserNo);
      Serializer.SaveInt(stream, friendIndex);
   }

   public override void Load(BinaryReader stream)
   {
      if (!bSubMessageFlag && IPAddress.NetworkToHostOrder(stream.ReadInt32()) != nMsgID)
         throw new XDRException("XXP_LINEPANGPANG_ReqHPFriendToS.Load() - Invalid message identifier");
      userNo = Serializer.LoadLong(stream);
      friendUserNo = Serializer.LoadLong(stream);
      friendIndex = Serializer.LoadInt(stream);
   }

   public override void SetSubMessageFlag(bool bSubMessageFlag) { this.bSubMessageFlag = bSubMessageFlag; }
   public override bool GetSubMessageFlag() { return bSubMessageFlag; }
}
