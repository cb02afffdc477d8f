/*
 * Sends the server one long user number, after a big-endian message ID unless the sub-message flag
 * is set. GetLength, Save and Load treat the ID the same way, so sizes and reads stay in step.
 */
using System.IO;
using System.Net;
using XDR;
using XDR.Translator;

public sealed class XXP_TELRERO_AddHPToS : XDR.IMessage
{
   /** the write/load function doesn't write/read message ID if this flag is true */
   bool bSubMessageFlag;
   public const int nMsgID = 12037770;
   public long userNo;

   public XXP_TELRERO_AddHPToS() { bSubMessageFlag = false; }
   public override int GetID() { return nMsgID; }
   public override string GetName() { return "XXP_TELRERO_AddHPToS"; }

   public override int GetLength()
   {
      int nLength = 0;
      // Under the flag, the ID's size is skipped to match Save, which then writes only userNo.
      if (!bSubMessageFlag) nLength += Serializer.GetIntLength(nMsgID);
      nLength += Serializer.GetLongLength(userNo);
      return nLength;
   }

   public override void Save(BinaryWriter stream)
   {
      if (!bSubMessageFlag) stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
      Serializer.SaveLong(stream, userNo);
   }

   public override void Load(BinaryReader stream)
   {
      // A leading ID other than nMsgID throws XDRException before userNo is read, leaving userNo
      // unchanged.
      if (!bSubMessageFlag && IPAddress.NetworkToHostOrder(stream.ReadInt32()) != nMsgID)
         throw new XDRException("XXP_TELRERO_AddHPToS.Load() - Invalid message identifier");
      userNo = Serializer.LoadLong(stream);
   }

   public override void SetSubMessageFlag(bool bSubMessageFlag) { this.bSubMessageFlag = bSubMessageFlag; }
   public override bool GetSubMessageFlag() { return bSubMessageFlag; }
}
