/*
 * Holds one item record (two UTF-8 strings and three unsigned integers) and converts it to bytes
 * and back through the XDR Serializer. GetLength, Save and Load walk the same five fields in the
 * same order, after an optional 4-byte message ID. A field added or moved in one of the three
 * methods must be changed in all of them, or every later byte is misread.
 */
using System.IO;
using System.Net;
using XDR;
using XDR.Translator;

public sealed class XXP_LINEPANGPANG_CashItemInfo : XDR.IMessage
{
   /** the write/load function doesn't write/read message ID if this flag is true */
   bool bSubMessageFlag;
   /// <summary>
   /// Written big-endian ahead of the fields when the sub-message flag is off, and compared against
   /// the first int read in Load.
   /// </summary>
   public const int nMsgID = 149681418;
   public string itemCode;
   public uint count;
   public uint bonusCount;
   public uint priceJPY;
   public string priceUSD;

   public XXP_LINEPANGPANG_CashItemInfo() { bSubMessageFlag = false; }
   public override int GetID() { return nMsgID; }
   public override string GetName() { return "XXP_LINEPANGPANG_CashItemInfo"; }

   public override int GetLength()
   {
      int nLength = 0;
      // The ID is counted only under the same condition that makes Save write it, so the two stay
      // in step.
      if (!bSubMessageFlag) nLength += Serializer.GetIntLength(nMsgID);
      nLength += Serializer.GetStringLength(itemCode, "utf-8");
      nLength += Serializer.GetUIntLength(count);
      nLength += Serializer.GetUIntLength(bonusCount);
      nLength += Serializer.GetUIntLength(priceJPY);
      nLength += Serializer.GetStringLength(priceUSD, "utf-8");
      return nLength;
   }

   public override void Save(BinaryWriter stream)
   {
      // HostToNetworkOrder reorders the int to big-endian before BinaryWriter writes its 4 bytes;
      // Load undoes this with NetworkToHostOrder.
      if (!bSubMessageFlag) stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
      Serializer.SaveString(stream, itemCode, "utf-8");
      Serializer.SaveUInt(stream, count);
      Serializer.SaveUInt(stream, bonusCount);
      Serializer.SaveUInt(stream, priceJPY);
      Serializer.SaveString(stream, priceUSD, "utf-8");
   }

   public override void Load(BinaryReader stream)
   {
      // The ID is checked before any field is assigned, so a mismatch throws and leaves the
      // earlier field values untouched.
      if (!bSubMessageFlag && IPAddress.NetworkToHostOrder(stream.ReadInt32()) != nMsgID)
         throw new XDRException("XXP_LINEPANGPANG_CashItemInfo.Load() - Invalid message identifier");
      itemCode = Serializer.LoadString(stream, "utf-8");
      count = Serializer.LoadUInt(stream);
      bonusCount = Serializer.LoadUInt(stream);
      priceJPY = Serializer.LoadUInt(stream);
      priceUSD = Serializer.LoadString(stream, "utf-8");
   }

   public override void SetSubMessageFlag(bool bSubMessageFlag) { this.bSubMessageFlag = bSubMessageFlag; }
   public override bool GetSubMessageFlag() { return bSubMessageFlag; }
}
