/*
 * Carries errCode and hp as an XDR message. Save writes the optional 4-byte ID, then errCode as 4
 * bytes and hp as 2, all big-endian, and Load reads them back in that order after checking the ID.
 */
using System.IO;
using System.Net;
using XDR;
using XDR.Translator;

public sealed class XXP_LINEPANGPANG_AcceptAllMailToC : XDR.IMessage
{
   /** the write/load function doesn't write/read message ID if this flag is true */
   bool bSubMessageFlag;
   public const int nMsgID = 27599322;
   public int errCode;
   public ushort hp;

   public XXP_LINEPANGPANG_AcceptAllMailToC() { bSubMessageFlag = false; }
   public override int GetID() { return nMsgID; }
   public override string GetName() { return "XXP_LINEPANGPANG_AcceptAllMailToC"; }

   public override int GetLength()
   {
      int nLength = 0;
      // The size is 4 + 4 + 2 = 10 bytes standalone and 6 nested.
      if (!bSubMessageFlag) nLength += Serializer.GetIntLength(nMsgID);
      nLength += Serializer.GetIntLength(errCode);
      nLength += Serializer.GetUShortLength(hp);
      return nLength;
   }

   public override void Save(BinaryWriter stream)
   {
      if (!bSubMessageFlag) stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
      Serializer.SaveInt(stream, errCode);
      Serializer.SaveUShort(stream, hp);
   }

   public override void Load(BinaryReader stream)
   {
      // Both conditions sit in one test, so with the flag set no ID bytes are consumed and reading
      // starts at errCode.
      if (!bSubMessageFlag && IPAddress.NetworkToHostOrder(stream.ReadInt32()) != nMsgID)
         throw new XDRException("XXP_LINEPANGPANG_AcceptAllMailToC.Load() - Invalid message identifier");
      errCode = Serializer.LoadInt(stream);
      hp = Serializer.LoadUShort(stream);
   }

   public override void SetSubMessageFlag(bool bSubMessageFlag) { this.bSubMessageFlag = bSubMessageFlag; }
   public override bool GetSubMessageFlag() { return bSubMessageFlag; }
}
