/*
 * Carries errCode, hp and remainHPSec in that order: a 4-byte int and two 2-byte unsigned shorts,
 * big-endian, after the 4-byte ID unless the sub-message flag is set. GetLength, Save and Load
 * must keep this order in step, since nothing in the bytes marks where one field ends.
 */
using System.IO;
using System.Net;
using XDR;
using XDR.Translator;

public sealed class XXP_LINEPANGPANG_AddHPToC : XDR.IMessage
{
   /** the write/load function doesn't write/read message ID if this flag is true */
   bool bSubMessageFlag;
   public const int nMsgID = 185971626;
   public int errCode;
   public ushort hp;
   public ushort remainHPSec;

   public XXP_LINEPANGPANG_AddHPToC() { bSubMessageFlag = false; }
   public override int GetID() { return nMsgID; }
   public override string GetName() { return "XXP_LINEPANGPANG_AddHPToC"; }

   public override int GetLength()
   {
      int nLength = 0;
      // The size is 4 + 4 + 2 + 2 = 12 bytes standalone and 8 nested.
      if (!bSubMessageFlag) nLength += Serializer.GetIntLength(nMsgID);
      nLength += Serializer.GetIntLength(errCode);
      nLength += Serializer.GetUShortLength(hp);
      nLength += Serializer.GetUShortLength(remainHPSec);
      return nLength;
   }

   public override void Save(BinaryWriter stream)
   {
      if (!bSubMessageFlag) stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
      Serializer.SaveInt(stream, errCode);
      Serializer.SaveUShort(stream, hp);
      Serializer.SaveUShort(stream, remainHPSec);
   }

   public override void Load(BinaryReader stream)
   {
      if (!bSubMessageFlag && IPAddress.NetworkToHostOrder(stream.ReadInt32()) != nMsgID)
         throw new XDRException("XXP_LINEPANGPANG_AddHPToC.Load() - Invalid message identifier");
      errCode = Serializer.LoadInt(stream);
      hp = Serializer.LoadUShort(stream);
      // remainHPSec is read as a 16-bit value, so it holds 0 to 65535.
      remainHPSec = Serializer.LoadUShort(stream);
   }

   public override void SetSubMessageFlag(bool bSubMessageFlag) { this.bSubMessageFlag = bSubMessageFlag; }
   public override bool GetSubMessageFlag() { return bSubMessageFlag; }
}
