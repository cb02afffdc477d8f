/*
 * Holds a friend's profile and moves it to and from a binary stream: a nickname, a byte, an int, a
 * flag and a second string. A big-endian message ID comes first unless the sub-message flag is
 * set. GetLength, Save and Load list the five fields in one shared order. The two strings go
 * through the serializer with utf-8.
 */
using System.IO;
using System.Net;
using XDR;
using XDR.Translator;

public sealed class _COMM_FriendInfo : XDR.IMessage
{
   /** the write/load function doesn't write/read message ID if this flag is true */
   bool bSubMessageFlag;
   public const int nMsgID = 216727530;
   public string strNickName;
   /// <summary>
   /// Stored as a single unsigned byte, so its values run from 0 to 255.
   /// </summary>
   public byte nGender;
   public int nAge;
   public bool bOnline;
   public string strTodayWord;

   public _COMM_FriendInfo() { bSubMessageFlag = false; }
   public override int GetID() { return nMsgID; }
   public override string GetName() { return "_COMM_FriendInfo"; }

   public override int GetLength()
   {
      int nLength = 0;
      if (!bSubMessageFlag) nLength += Serializer.GetIntLength(nMsgID);
      nLength += Serializer.GetStringLength(strNickName, "utf-8");
      nLength += Serializer.GetByteLength(nGender);
      nLength += Serializer.GetIntLength(nAge);
      nLength += Serializer.GetBooleanLength(bOnline);
      // GetLength reads the current field values, so call it after the last change to the strings
      // and before Save if the two must agree.
      nLength += Serializer.GetStringLength(strTodayWord, "utf-8");
      return nLength;
   }

   public override void Save(BinaryWriter stream)
   {
      if (!bSubMessageFlag) stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
      Serializer.SaveString(stream, strNickName, "utf-8");
      Serializer.SaveByte(stream, nGender);
      Serializer.SaveInt(stream, nAge);
      Serializer.SaveBoolean(stream, bOnline);
      Serializer.SaveString(stream, strTodayWord, "utf-8");
   }

   public override void Load(BinaryReader stream)
   {
      // On a wrong leading ID, XDRException is thrown before strNickName or any later field
      // changes.
      if (!bSubMessageFlag && IPAddress.NetworkToHostOrder(stream.ReadInt32()) != nMsgID)
         throw new XDRException("_COMM_FriendInfo.Load() - Invalid message identifier");
      strNickName = Serializer.LoadString(stream, "utf-8");
      nGender = Serializer.LoadByte(stream);
      nAge = Serializer.LoadInt(stream);
      bOnline = Serializer.LoadBoolean(stream);
      strTodayWord = Serializer.LoadString(stream, "utf-8");
   }

   public override void SetSubMessageFlag(bool bSubMessageFlag) { this.bSubMessageFlag = bSubMessageFlag; }
   public override bool GetSubMessageFlag() { return bSubMessageFlag; }
}
