/*
 * Sends a list of friend records as a big-endian 4-byte count followed by each record. The count
 * is written by BinaryWriter directly, while the records go through Serializer.SaveMessage and
 * LoadMessage. The writer and reader must use the same sub-message flag setting, or the leading ID
 * check reads the wrong bytes.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using XDR;
using XDR.Translator;

public sealed class XXP_LINEPANGPANG_FriendListToC : XDR.IMessage
{
   /** the write/load function doesn't write/read message ID if this flag is true */
   bool bSubMessageFlag;
   public const int nMsgID = 34510746;
   public List<XXP_LINEPANGPANG_SimpleFriendInfo> friendList = new List<XXP_LINEPANGPANG_SimpleFriendInfo>();

   public XXP_LINEPANGPANG_FriendListToC() { bSubMessageFlag = false; }
   public override int GetID() { return nMsgID; }
   public override string GetName() { return "XXP_LINEPANGPANG_FriendListToC"; }

   public override int GetLength()
   {
      int nLength = 0;
      if (!bSubMessageFlag) nLength += Serializer.GetIntLength(nMsgID);
      // Fixed 4 bytes for the int count that Save writes with BinaryWriter.Write.
      nLength += 4;
      foreach (XXP_LINEPANGPANG_SimpleFriendInfo msg in friendList) nLength += Serializer.GetMessageLength(msg);
      return nLength;
   }

   public override void Save(BinaryWriter stream)
   {
      if (!bSubMessageFlag) stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
      // The count must come before the entries, because Load needs it to know how many records to
      // read.
      stream.Write(IPAddress.HostToNetworkOrder(friendList.Count));
      foreach (XXP_LINEPANGPANG_SimpleFriendInfo msg in friendList) Serializer.SaveMessage(stream, msg);
   }

   public override void Load(BinaryReader stream)
   {
      // This check runs before Clear, so a wrong ID throws and friendList keeps whatever it held.
      if (!bSubMessageFlag && IPAddress.NetworkToHostOrder(stream.ReadInt32()) != nMsgID)
         throw new XDRException("XXP_LINEPANGPANG_FriendListToC.Load() - Invalid message identifier");
      // Without this, repeated Loads would accumulate entries from earlier calls.
      friendList.Clear();
      // A count of zero or below runs no iterations, leaving friendList empty.
      int _count_friendList = IPAddress.NetworkToHostOrder(stream.ReadInt32());
      for (int i = 0; i < _count_friendList; i++)
      {
         XXP_LINEPANGPANG_SimpleFriendInfo msg = new XXP_LINEPANGPANG_SimpleFriendInfo();
         Serializer.LoadMessage(stream, msg);
         friendList.Add(msg);
      }
   }

   public override void SetSubMessageFlag(bool bSubMessageFlag) { this.bSubMessageFlag = bSubMessageFlag; }
   public override bool GetSubMessageFlag() { return bSubMessageFlag; }
}
