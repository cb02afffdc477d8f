/*
 * Holds an inventory index and a level limit as two single-byte fields, and serves as the element
 * type of the inventory list message. GetLength, Save and Load cover the two fields in the same
 * order. A leading message ID is included only while the sub-message flag is false.
 */
using System.Net;
using System.IO;
using XDR;
using XDR.Translator;
//helper class
public sealed class XXP_LINEPANGPANG_V2_InventoryItemInfo : XDR.IMessage
{
   
   /** the write/load function doesn't write/read message ID if this flag is true */
   bool bSubMessageFlag;
   
   public const int nMsgID = 192593578;

   public byte inventoryIndex;
   public byte lvLimit;
   
   

   public XXP_LINEPANGPANG_V2_InventoryItemInfo()
   {
      bSubMessageFlag = false;
   }

   public override int GetID() 
   {
      return nMsgID;
   }
   
   public override string GetName()
   {
      return "XXP_LINEPANGPANG_V2_InventoryItemInfo";
   }
   
   public override int GetLength()
   {
      int nLength = 0;
      // For a list element, the ID can be left out by setting the flag through SetSubMessageFlag,
      // and that same flag then skips it in Save and Load too.
      if (!bSubMessageFlag)
      {
         nLength += Serializer.GetIntLength(nMsgID);
      }
      
      nLength += Serializer.GetByteLength(inventoryIndex);
      nLength += Serializer.GetByteLength(lvLimit);
            
      return nLength;
   }
   
   public override void Save(BinaryWriter stream)
   {
      if (!bSubMessageFlag)
      {
         stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
      }
               
      Serializer.SaveByte(stream, inventoryIndex);               
      Serializer.SaveByte(stream, lvLimit);               
            
   }

   public override void Load(BinaryReader stream)
   {
      if (!bSubMessageFlag)
      {
         int msgID = IPAddress.NetworkToHostOrder(stream.ReadInt32());
         if (msgID != nMsgID)
         {
            throw new XDRException("XXP_LINEPANGPANG_V2_InventoryItemInfo.Load() - Invalid message identifier");
         }
      }
               
      // Fields are read back in the order Save wrote them. Both are one byte, so swapping these
      // two lines would silently exchange the index and the level limit instead of failing.
      inventoryIndex = Serializer.LoadByte(stream);               
      lvLimit = Serializer.LoadByte(stream);               

   }
   
   /** internal to library function: set whether load/save message ID in this message. called by parent message automatically */   
   public override void SetSubMessageFlag(bool bSubMessageFlag)
   {
      this.bSubMessageFlag = bSubMessageFlag; 
   }
   
   
   public override bool GetSubMessageFlag()
   {
      return bSubMessageFlag;
   }
   
}
