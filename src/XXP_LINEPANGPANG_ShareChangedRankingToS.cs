/*
 * Converts a message of two longs, userNo followed by friendUserNo, to and from a binary stream.
 * GetLength, Save and Load agree on one layout: the identifier unless the sub-message flag is set,
 * then the two fields. Load validates the identifier only when the flag is clear.
 */
using System.IO;
using System.Net;
using XDR;
using XDR.Translator;

public sealed class XXP_LINEPANGPANG_ShareChangedRankingToS : XDR.IMessage
{
   /** the write/load function doesn't write/read message ID if this flag is true */
   bool bSubMessageFlag;
   /// <summary>
   /// This constant is both written by Save and compared by Load, so it must equal the value the
   /// other side uses for this message.
   /// </summary>
   public const int nMsgID = 24294442;
   public long userNo;
   public long friendUserNo;

   public XXP_LINEPANGPANG_ShareChangedRankingToS() { bSubMessageFlag = false; }
   public override int GetID() { return nMsgID; }
   public override string GetName() { return "XXP_LINEPANGPANG_ShareChangedRankingToS"; }

   public override int GetLength()
   {
      int nLength = 0;
      if (!bSubMessageFlag) nLength += Serializer.GetIntLength(nMsgID);
      nLength += Serializer.GetLongLength(userNo);
      nLength += Serializer.GetLongLength(friendUserNo);
      return nLength;
   }

   public override void Save(BinaryWriter stream)
   {
      if (!bSubMessageFlag) stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
      Serializer.SaveLong(stream, userNo);
      Serializer.SaveLong(stream, friendUserNo);
   }

   public override void Load(BinaryReader stream)
   {
      if (!bSubMessageFlag && IPAddress.NetworkToHostOrder(stream.ReadInt32()) != nMsgID)
         throw new XDRException("XXP_LINEPANGPANG_ShareChangedRankingToS.Load() - Invalid message identifier");
      userNo = Serializer.LoadLong(stream);
      friendUserNo = Serializer.LoadLong(stream);
   }

   public override void SetSubMessageFlag(bool bSubMessageFlag) { this.bSubMessageFlag = bSubMessageFlag; }
   public override bool GetSubMessageFlag() { return bSubMessageFlag; }
}
