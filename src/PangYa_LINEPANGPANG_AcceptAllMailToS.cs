/*
 * A request message carrying one user number. Save writes the identifier in network byte order
 * unless the sub-message flag is set, then the number. Load checks the identifier the same way,
 * and GetLength counts the same parts, so all three must change together.
 */
using System.IO;
using System.Net;
using XDR;
using XDR.Translator;

namespace PangYa_LINEPANGPANG_V3;

public sealed class PangYa_LINEPANGPANG_AcceptAllMailToS : XDR.IMessage
{
   /** the write/load function doesn't write/read message ID if this flag is true */
   bool bSubMessageFlag;
   public const int nMsgID = 124709530;
   public long userNo;

   public PangYa_LINEPANGPANG_AcceptAllMailToS() { bSubMessageFlag = false; }
   public override int GetID() { return nMsgID; }
   public override string GetName() { return "PangYa_LINEPANGPANG_AcceptAllMailToS"; }

   public override int GetLength()
   {
      int nLength = 0;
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
      // A wrong identifier throws instead of reading another message's fields. With the flag set,
      // no identifier is read, so the stream must begin at userNo.
      if (!bSubMessageFlag && IPAddress.NetworkToHostOrder(stream.ReadInt32()) != nMsgID)
         throw new XDRException("PangYa_LINEPANGPANG_AcceptAllMailToS.Load() - Invalid message identifier");
      userNo = Serializer.LoadLong(stream);
   }

   public override void SetSubMessageFlag(bool bSubMessageFlag) { this.bSubMessageFlag = bSubMessageFlag; }
   public override bool GetSubMessageFlag() { return bSubMessageFlag; }
}
