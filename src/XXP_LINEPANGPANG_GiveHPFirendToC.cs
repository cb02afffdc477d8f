/*
 * Serializes a reply of two signed ints, errCode and then friendIndex. The message ID comes first
 * unless the sub-message flag is set. GetLength, Save and Load all keep the same two-field order.
 */
using System.IO;
using System.Net;
using XDR;
using XDR.Translator;

public sealed class XXP_LINEPANGPANG_GiveHPFirendToC : XDR.IMessage
{
   /** the write/load function doesn't write/read message ID if this flag is true */
   bool bSubMessageFlag;
   public const int nMsgID = 81896154;
   public int errCode;
   public int friendIndex;

   public XXP_LINEPANGPANG_GiveHPFirendToC() { bSubMessageFlag = false; }
   public override int GetID() { return nMsgID; }
   public override string GetName() { return "XXP_LINEPANGPANG_GiveHPFirendToC"; }

   public override int GetLength()
   {
      int nLength = 0;
      if (!bSubMessageFlag) nLength += Serializer.GetIntLength(nMsgID);
      // The optional ID plus one Serializer int length per field, mirroring Save exactly.
      nLength += Serializer.GetIntLength(errCode);
      nLength += Serializer.GetIntLength(friendIndex);
      return nLength;
   }

   public override void Save(BinaryWriter stream)
   {
      // The ID is written big-endian so that NetworkToHostOrder in Load restores it.
      if (!bSubMessageFlag) stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
      Serializer.SaveInt(stream, errCode);
      Serializer.SaveInt(stream, friendIndex);
   }

   public override void Load(BinaryReader stream)
   {
      // The reader's flag must match the writer's. Otherwise errCode's bytes are checked as the ID
      // and Load usually throws.
      if (!bSubMessageFlag && IPAddress.NetworkToHostOrder(stream.ReadInt32()) != nMsgID)
         throw new XDRException("XXP_LINEPANGPANG_GiveHPFirendToC.Load() - Invalid message identifier");
      // Read in Save's order; the two fields have the same type, so swapping the order would
      // silently exchange their values.
      errCode = Serializer.LoadInt(stream);
      friendIndex = Serializer.LoadInt(stream);
   }

   public override void SetSubMessageFlag(bool bSubMessageFlag) { this.bSubMessageFlag = bSubMessageFlag; }
   public override bool GetSubMessageFlag() { return bSubMessageFlag; }
}
