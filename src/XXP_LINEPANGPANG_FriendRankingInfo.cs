/*
 * Encodes one friend ranking record with seven fields: a long, two UTF-8 strings, a signed int and
 * three unsigned ints. GetLength, Save and Load each handle the fields in the same fixed order.
 * Each field's Save call is paired with the Load call of the same type. This record travels inside
 * both ranking list messages, so a change to its layout changes both of them.
 */
using System.IO;
using System.Net;
using XDR;
using XDR.Translator;

public sealed class XXP_LINEPANGPANG_FriendRankingInfo : XDR.IMessage
{
   /** the write/load function doesn't write/read message ID if this flag is true */
   bool bSubMessageFlag;
   public const int nMsgID = 182925162;
   public long userNo;
   public string nick;
   public string photoURL;
   /// <summary>
   /// rank uses the SaveInt/LoadInt pair while the next three fields use the UInt pair. Mixing the
   /// pairs would change how a value is read back.
   /// </summary>
   public int rank;
   public uint rankingScore;
   public uint bestScore;
   public uint remainGiveHPSec;

   public XXP_LINEPANGPANG_FriendRankingInfo() { bSubMessageFlag = false; }
   public override int GetID() { return nMsgID; }
   public override string GetName() { return "XXP_LINEPANGPANG_FriendRankingInfo"; }

   public override int GetLength()
   {
      int nLength = 0;
      if (!bSubMessageFlag) nLength += Serializer.GetIntLength(nMsgID);
      // One Serializer length call per field, in Save's order. For the two strings, this means
      // their UTF-8 encoded size as Serializer computes it.
      nLength += Serializer.GetLongLength(userNo);
      nLength += Serializer.GetStringLength(nick, "utf-8");
      nLength += Serializer.GetStringLength(photoURL, "utf-8");
      nLength += Serializer.GetIntLength(rank);
      nLength += Serializer.GetUIntLength(rankingScore);
      nLength += Serializer.GetUIntLength(bestScore);
      nLength += Serializer.GetUIntLength(remainGiveHPSec);
      return nLength;
   }

   public override void Save(BinaryWriter stream)
   {
      // The ID goes out big-endian only for a standalone message. When the flag is set, the bytes
      // start directly with userNo.
      if (!bSubMessageFlag) stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
      Serializer.SaveLong(stream, userNo);
      Serializer.SaveString(stream, nick, "utf-8");
      Serializer.SaveString(stream, photoURL, "utf-8");
      Serializer.SaveInt(stream, rank);
      Serializer.SaveUInt(stream, rankingScore);
      Serializer.SaveUInt(stream, bestScore);
      Serializer.SaveUInt(stream, remainGiveHPSec);
   }

   public override void Load(BinaryReader stream)
   {
      // A failed ID check throws before userNo or any later field is overwritten.
      if (!bSubMessageFlag && IPAddress.NetworkToHostOrder(stream.ReadInt32()) != nMsgID)
         throw new XDRException("XXP_LINEPANGPANG_FriendRankingInfo.Load() - Invalid message identifier");
      userNo = Serializer.LoadLong(stream);
      // Strings are decoded as UTF-8, matching the encoding passed to SaveString, so both sides
      // must name the same encoding.
      nick = Serializer.LoadString(stream, "utf-8");
      photoURL = Serializer.LoadString(stream, "utf-8");
      rank = Serializer.LoadInt(stream);
      rankingScore = Serializer.LoadUInt(stream);
      bestScore = Serializer.LoadUInt(stream);
      remainGiveHPSec = Serializer.LoadUInt(stream);
   }

   public override void SetSubMessageFlag(bool bSubMessageFlag) { this.bSubMessageFlag = bSubMessageFlag; }
   public override bool GetSubMessageFlag() { return bSubMessageFlag; }
}
