/*
 * Encodes one shop item record with four fields: a long code, two bytes and an unsigned price.
 * GetLength, Save and Load keep these fields in one shared order after the optional message ID.
 * The record is nested in the game item shop list message, so a layout change here changes that
 * message too.
 */
using System.IO;
using System.Net;
using XDR;
using XDR.Translator;

public sealed class XXP_LINEPANGPANG_GameItemInfo : XDR.IMessage
{
   /** the write/load function doesn't write/read message ID if this flag is true */
   bool bSubMessageFlag;
   public const int nMsgID = 227101498;
   /// <summary>
   /// Declared as a long here but as a string in the cash item record, so the two record types are
   /// not interchangeable on the wire.
   /// </summary>
   public long itemCode;
   public byte itemType;
   public byte lvLimit;
   public uint price;

   public XXP_LINEPANGPANG_GameItemInfo() { bSubMessageFlag = false; }
   public override int GetID() { return nMsgID; }
   public override string GetName() { return "XXP_LINEPANGPANG_GameItemInfo"; }

   public override int GetLength()
   {
      int nLength = 0;
      // Each term matches one write in Save, including the ID only when it is written.
      if (!bSubMessageFlag) nLength += Serializer.GetIntLength(nMsgID);
      nLength += Serializer.GetLongLength(itemCode);
      nLength += Serializer.GetByteLength(itemType);
      nLength += Serializer.GetByteLength(lvLimit);
      nLength += Serializer.GetUIntLength(price);
      return nLength;
   }

   public override void Save(BinaryWriter stream)
   {
      if (!bSubMessageFlag) stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
      Serializer.SaveLong(stream, itemCode);
      // The two single-byte fields are written back to back between itemCode and price; swapping
      // them would not change the length but would swap their values on Load.
      Serializer.SaveByte(stream, itemType);
      Serializer.SaveByte(stream, lvLimit);
      Serializer.SaveUInt(stream, price);
   }

   public override void Load(BinaryReader stream)
   {
      // A wrong ID throws before itemCode or any other field is assigned.
      if (!bSubMessageFlag && IPAddress.NetworkToHostOrder(stream.ReadInt32()) != nMsgID)
         throw new XDRException("XXP_LINEPANGPANG_GameItemInfo.Load() - Invalid message identifier");
      itemCode = Serializer.LoadLong(stream);
      itemType = Serializer.LoadByte(stream);
      lvLimit = Serializer.LoadByte(stream);
      price = Serializer.LoadUInt(stream);
   }

   public override void SetSubMessageFlag(bool bSubMessageFlag) { this.bSubMessageFlag = bSubMessageFlag; }
   public override bool GetSubMessageFlag() { return bSubMessageFlag; }
}
