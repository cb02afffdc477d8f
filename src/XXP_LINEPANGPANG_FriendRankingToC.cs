/*
 * Carries a list of friend ranking records followed by one trailing int. The layout is an optional
 * message ID, a 4-byte count, each record through the Serializer, and then remainInitSec. Because
 * the int follows the list, Load reaches it only after reading every record. Every record must
 * therefore consume exactly the bytes Save wrote for it.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using XDR;
using XDR.Translator;

public sealed class XXP_LINEPANGPANG_FriendRankingToC : XDR.IMessage
{
   /** the write/load function doesn't write/read message ID if this flag is true */
   bool bSubMessageFlag;
   public const int nMsgID = 31766362;
   public List<XXP_LINEPANGPANG_FriendRankingInfo> friendRankingList = new List<XXP_LINEPANGPANG_FriendRankingInfo>();
   public int remainInitSec;

   public XXP_LINEPANGPANG_FriendRankingToC() { bSubMessageFlag = false; }
   public override int GetID() { return nMsgID; }
   public override string GetName() { return "XXP_LINEPANGPANG_FriendRankingToC"; }

   public override int GetLength()
   {
      int nLength = 0;
      if (!bSubMessageFlag) nLength += Serializer.GetIntLength(nMsgID);
      // Fixed 4 bytes for the count written directly by BinaryWriter.
      nLength += 4;
      foreach (XXP_LINEPANGPANG_FriendRankingInfo msg in friendRankingList) nLength += Serializer.GetMessageLength(msg);
      // Counted after the records because Save writes remainInitSec at the end.
      nLength += Serializer.GetIntLength(remainInitSec);
      return nLength;
   }

   public override void Save(BinaryWriter stream)
   {
      if (!bSubMessageFlag) stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
      // Example: three records produce 4 count bytes holding 3, then the three records, and
      // finally remainInitSec.
      stream.Write(IPAddress.HostToNetworkOrder(friendRankingList.Count));
      foreach (XXP_LINEPANGPANG_FriendRankingInfo msg in friendRankingList) Serializer.SaveMessage(stream, msg);
      Serializer.SaveInt(stream, remainInitSec);
   }

   public override void Load(BinaryReader stream)
   {
      if (!bSubMessageFlag && IPAddress.NetworkToHostOrder(stream.ReadInt32()) != nMsgID)
         throw new XDRException("XXP_LINEPANGPANG_FriendRankingToC.Load() - Invalid message identifier");
      // Cleared after the ID check, so a rejected stream leaves the old list in place.
      friendRankingList.Clear();
      // A zero or negative count skips the loop, and reading continues straight to remainInitSec.
      int _count_friendRankingList = IPAddress.NetworkToHostOrder(stream.ReadInt32());
      for (int i = 0; i < _count_friendRankingList; i++)
      {
         XXP_LINEPANGPANG_FriendRankingInfo msg = new XXP_LINEPANGPANG_FriendRankingInfo();
         Serializer.LoadMessage(stream, msg);
         friendRankingList.Add(msg);
      }
      // Read only after the loop. If any record read too few or too many bytes, this value would
      // come from the wrong position.
      remainInitSec = Serializer.LoadInt(stream);
   }

   public override void SetSubMessageFlag(bool bSubMessageFlag) { this.bSubMessageFlag = bSubMessageFlag; }
   public override bool GetSubMessageFlag() { return bSubMessageFlag; }
}
