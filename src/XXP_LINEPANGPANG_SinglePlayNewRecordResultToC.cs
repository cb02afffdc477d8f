/*
 * Serializes a message holding a single uint, bestScore, to and from a binary stream. GetLength,
 * Save and Load each handle the identifier first, unless the sub-message flag is set, and then
 * bestScore, so the three stay in step.
 */
using System.IO;
using System.Net;
using XDR;
using XDR.Translator;

public sealed class XXP_LINEPANGPANG_SinglePlayNewRecordResultToC : XDR.IMessage
{
   /** the write/load function doesn't write/read message ID if this flag is true */
   bool bSubMessageFlag;
   public const int nMsgID = 234688650;
   public uint bestScore;

   public XXP_LINEPANGPANG_SinglePlayNewRecordResultToC() { bSubMessageFlag = false; }
   public override int GetID() { return nMsgID; }
   public override string GetName() { return "XXP_LINEPANGPANG_SinglePlayNewRecordResultToC"; }

   public override int GetLength()
   {
      int nLength = 0;
      if (!bSubMessageFlag) nLength += Serializer.GetIntLength(nMsgID);
      nLength += Serializer.GetUIntLength(bestScore);
      return nLength;
   }

   public override void Save(BinaryWriter stream)
   {
      if (!bSubMessageFlag) stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
      Serializer.SaveUInt(stream, bestScore);
   }

   public override void Load(BinaryReader stream)
   {
      if (!bSubMessageFlag && IPAddress.NetworkToHostOrder(stream.ReadInt32()) != nMsgID)
         throw new XDRException("XXP_LINEPANGPANG_SinglePlayNewRecordResultToC.Load() - Invalid message identifier");
      // bestScore uses the uint helpers in all three methods; being unsigned, it cannot hold a
      // negative value.
      bestScore = Serializer.LoadUInt(stream);
   }

   public override void SetSubMessageFlag(bool bSubMessageFlag) { this.bSubMessageFlag = bSubMessageFlag; }
   public override bool GetSubMessageFlag() { return bSubMessageFlag; }
}
