/*
 * Converts a two-part result to and from a binary stream. The first part holds rank, score, nick
 * and photo URL for one player; the second holds a user number, rank, score, nick and photo URL
 * for another user. GetLength, Save and Load each visit the nine fields in that fixed order after
 * the optional identifier, mixing uint, long and utf-8 string helpers. Any change to a field's
 * type or position must therefore be made in all three methods.
 */
using System.IO;
using System.Net;
using XDR;
using XDR.Translator;

public sealed class XXP_LINEPANGPANG_SinglePlayRankingResultToC : XDR.IMessage
{
   /** the write/load function doesn't write/read message ID if this flag is true */
   bool bSubMessageFlag;
   public const int nMsgID = 44186058;
   public uint rank;
   public uint score;
   public string nick;
   public string photoURL;
   public long otherUserNo;
   public uint otherUserRank;
   public uint otherUserScore;
   public string otherUserNick;
   public string otherUserPhotoURL;

   public XXP_LINEPANGPANG_SinglePlayRankingResultToC() { bSubMessageFlag = false; }
   public override int GetID() { return nMsgID; }
   public override string GetName() { return "XXP_LINEPANGPANG_SinglePlayRankingResultToC"; }

   public override int GetLength()
   {
      int nLength = 0;
      // The total depends on the contents of the four strings, so it must be recomputed after any
      // of them changes rather than kept from an earlier call.
      if (!bSubMessageFlag) nLength += Serializer.GetIntLength(nMsgID);
      nLength += Serializer.GetUIntLength(rank);
      nLength += Serializer.GetUIntLength(score);
      nLength += Serializer.GetStringLength(nick, "utf-8");
      nLength += Serializer.GetStringLength(photoURL, "utf-8");
      nLength += Serializer.GetLongLength(otherUserNo);
      nLength += Serializer.GetUIntLength(otherUserRank);
      nLength += Serializer.GetUIntLength(otherUserScore);
      nLength += Serializer.GetStringLength(otherUserNick, "utf-8");
      nLength += Serializer.GetStringLength(otherUserPhotoURL, "utf-8");
      return nLength;
   }

   public override void Save(BinaryWriter stream)
   {
      if (!bSubMessageFlag) stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
      Serializer.SaveUInt(stream, rank);
      Serializer.SaveUInt(stream, score);
      Serializer.SaveString(stream, nick, "utf-8");
      Serializer.SaveString(stream, photoURL, "utf-8");
      // otherUserNo is the only long in the layout and marks where the second user's fields begin;
      // it has no counterpart among the first user's fields.
      Serializer.SaveLong(stream, otherUserNo);
      Serializer.SaveUInt(stream, otherUserRank);
      Serializer.SaveUInt(stream, otherUserScore);
      Serializer.SaveString(stream, otherUserNick, "utf-8");
      Serializer.SaveString(stream, otherUserPhotoURL, "utf-8");
   }

   public override void Load(BinaryReader stream)
   {
      if (!bSubMessageFlag && IPAddress.NetworkToHostOrder(stream.ReadInt32()) != nMsgID)
         throw new XDRException("XXP_LINEPANGPANG_SinglePlayRankingResultToC.Load() - Invalid message identifier");
      rank = Serializer.LoadUInt(stream);
      score = Serializer.LoadUInt(stream);
      nick = Serializer.LoadString(stream, "utf-8");
      photoURL = Serializer.LoadString(stream, "utf-8");
      // Reading moves on to the second user only after both of the first user's strings are
      // consumed, so the string reads must match Save exactly in count and encoding.
      otherUserNo = Serializer.LoadLong(stream);
      otherUserRank = Serializer.LoadUInt(stream);
      otherUserScore = Serializer.LoadUInt(stream);
      otherUserNick = Serializer.LoadString(stream, "utf-8");
      otherUserPhotoURL = Serializer.LoadString(stream, "utf-8");
   }

   public override void SetSubMessageFlag(bool bSubMessageFlag) { this.bSubMessageFlag = bSubMessageFlag; }
   public override bool GetSubMessageFlag() { return bSubMessageFlag; }
}
