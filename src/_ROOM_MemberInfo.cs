/*
 * Moves a member record to and from a binary stream: two visibility flags, two utf-8 strings, an
 * int level and a long rating. A big-endian message ID comes first unless the sub-message flag is
 * set. Its field layout matches _LBBY_MemberInfo's and only nMsgID differs. So with the flag set,
 * either class reads the other's bytes the same way.
 */
using System.IO;
using System.Net;
using XDR;
using XDR.Translator;

public sealed class _ROOM_MemberInfo : XDR.IMessage
{
   /** the write/load function doesn't write/read message ID if this flag is true */
   bool bSubMessageFlag;
   /// <summary>
   /// This is the only value that tells this record apart from _LBBY_MemberInfo; Load throws on any
   /// other ID at the head of the stream.
   /// </summary>
   public const int nMsgID = 229111290;
   public bool bShowSex;
   public bool bShowAge;
   public string strToday;
   public string strLevel;
   public int nLevel;
   public long llRating;

   public _ROOM_MemberInfo() { bSubMessageFlag = false; }
   public override int GetID() { return nMsgID; }
   public override string GetName() { return "_ROOM_MemberInfo"; }

   public override int GetLength()
   {
      int nLength = 0;
      if (!bSubMessageFlag) nLength += Serializer.GetIntLength(nMsgID);
      nLength += Serializer.GetBooleanLength(bShowSex);
      nLength += Serializer.GetBooleanLength(bShowAge);
      nLength += Serializer.GetStringLength(strToday, "utf-8");
      nLength += Serializer.GetStringLength(strLevel, "utf-8");
      nLength += Serializer.GetIntLength(nLevel);
      nLength += Serializer.GetLongLength(llRating);
      return nLength;
   }

   public override void Save(BinaryWriter stream)
   {
      if (!bSubMessageFlag) stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
      Serializer.SaveBoolean(stream, bShowSex);
      Serializer.SaveBoolean(stream, bShowAge);
      Serializer.SaveString(stream, strToday, "utf-8");
      Serializer.SaveString(stream, strLevel, "utf-8");
      Serializer.SaveInt(stream, nLevel);
      Serializer.SaveLong(stream, llRating);
   }

   public override void Load(BinaryReader stream)
   {
      if (!bSubMessageFlag && IPAddress.NetworkToHostOrder(stream.ReadInt32()) != nMsgID)
         throw new XDRException("_ROOM_MemberInfo.Load() - Invalid message identifier");
      // Fields are read in the exact order Save writes them; moving one line here without moving
      // it in Save and GetLength would misplace every later field.
      bShowSex = Serializer.LoadBoolean(stream);
      bShowAge = Serializer.LoadBoolean(stream);
      strToday = Serializer.LoadString(stream, "utf-8");
      strLevel = Serializer.LoadString(stream, "utf-8");
      nLevel = Serializer.LoadInt(stream);
      llRating = Serializer.LoadLong(stream);
   }

   public override void SetSubMessageFlag(bool bSubMessageFlag) { this.bSubMessageFlag = bSubMessageFlag; }
   public override bool GetSubMessageFlag() { return bSubMessageFlag; }
}
