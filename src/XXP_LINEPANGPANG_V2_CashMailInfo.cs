/*
 * Carries one cash mail entry as a binary message: a mail ID, a friend's user number and nickname,
 * a photo URL and an unsigned cash amount. GetLength sizes it, Save writes it and Load reads it
 * back. All three walk the same five fields in the same order. A big-endian message ID comes first
 * unless the sub-message flag is set. A field added or moved in one method has to change in all
 * three, or readers lose their place in the stream.
 */
using System.IO;
using System.Net;
using XDR;
using XDR.Translator;

public sealed class XXP_LINEPANGPANG_V2_CashMailInfo : XDR.IMessage
{
   /** the write/load function doesn't write/read message ID if this flag is true */
   bool bSubMessageFlag;
   /// <summary>
   /// Save writes this first in network byte order, and Load compares against it; a different value
   /// at the head of the stream makes Load throw.
   /// </summary>
   public const int nMsgID = 93514490;
   public long mailID;
   public long friendUserNo;
   public string friendNick;
   public string photoURL;
   public uint cash;

   public XXP_LINEPANGPANG_V2_CashMailInfo() { bSubMessageFlag = false; }
   public override int GetID() { return nMsgID; }
   public override string GetName() { return "XXP_LINEPANGPANG_V2_CashMailInfo"; }

   public override int GetLength()
   {
      int nLength = 0;
      // The ID's size counts only when Save will write the ID, so the total matches the bytes Save
      // emits in both flag states.
      if (!bSubMessageFlag) nLength += Serializer.GetIntLength(nMsgID);
      nLength += Serializer.GetLongLength(mailID);
      nLength += Serializer.GetLongLength(friendUserNo);
      nLength += Serializer.GetStringLength(friendNick, "utf-8");
      nLength += Serializer.GetStringLength(photoURL, "utf-8");
      nLength += Serializer.GetUIntLength(cash);
      return nLength;
   }

   public override void Save(BinaryWriter stream)
   {
      if (!bSubMessageFlag) stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
      Serializer.SaveLong(stream, mailID);
      Serializer.SaveLong(stream, friendUserNo);
      Serializer.SaveString(stream, friendNick, "utf-8");
      Serializer.SaveString(stream, photoURL, "utf-8");
      Serializer.SaveUInt(stream, cash);
   }

   public override void Load(BinaryReader stream)
   {
      if (!bSubMessageFlag && IPAddress.NetworkToHostOrder(stream.ReadInt32()) != nMsgID)
         throw new XDRException("XXP_LINEPANGPANG_V2_CashMailInfo.Load() - Invalid message identifier");
      mailID = Serializer.LoadLong(stream);
      friendUserNo = Serializer.LoadLong(stream);
      friendNick = Serializer.LoadString(stream, "utf-8");
      photoURL = Serializer.LoadString(stream, "utf-8");
      cash = Serializer.LoadUInt(stream);
   }

   public override void SetSubMessageFlag(bool bSubMessageFlag) { this.bSubMessageFlag = bSubMessageFlag; }
   public override bool GetSubMessageFlag() { return bSubMessageFlag; }
}
