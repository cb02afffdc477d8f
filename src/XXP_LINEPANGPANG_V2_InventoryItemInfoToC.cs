/*
 * Sends a variable-length list of inventory item records as one message. Save writes an optional
 * message ID, then the element count as a big-endian int, then each element through
 * Serializer.SaveMessage. Load reads the same layout back and creates one
 * XXP_LINEPANGPANG_V2_InventoryItemInfo for each counted entry. GetLength adds up the same parts
 * so that it matches what Save writes.
 */
using System;
using System.Net;
using System.IO;
using System.Collections.Generic;
using XDR;
using XDR.Translator;
//protocol define header. Protocol ID is 233733754(0xDEE7E7A)
public sealed class XXP_LINEPANGPANG_V2_InventoryItemInfoToC : XDR.IMessage
{
   
   /** the write/load function doesn't write/read message ID if this flag is true */
   bool bSubMessageFlag;
   
   public const int nMsgID = 233733754;

   
   /// <summary>
   /// Because the list is created at construction, GetLength and Save also work on an empty list,
   /// which produces only the count of zero after the optional ID.
   /// </summary>
   public List<XXP_LINEPANGPANG_V2_InventoryItemInfo> inventoryItemInfoList = new List<XXP_LINEPANGPANG_V2_InventoryItemInfo>();
   
   

   public XXP_LINEPANGPANG_V2_InventoryItemInfoToC()
   {
      bSubMessageFlag = false;
   }

   public override int GetID() 
   {
      return nMsgID;
   }
   
   public override string GetName()
   {
      return "XXP_LINEPANGPANG_V2_InventoryItemInfoToC";
   }
   
   public override int GetLength()
   {
      int nLength = 0;
      if (!bSubMessageFlag)
      {
         nLength += Serializer.GetIntLength(nMsgID);
      }
      
      // These four bytes cover the element count that stream.Write(int) emits in Save, even for an
      // empty list. For example, with the flag set and three elements, the total is 4 plus the
      // three GetMessageLength results.
      nLength += 4;
      foreach (IMessage msg in inventoryItemInfoList)
      {
         nLength += Serializer.GetMessageLength(msg);
      }
            
      return nLength;
   }
   
   public override void Save(BinaryWriter stream)
   {
      if (!bSubMessageFlag)
      {
         stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
      }
               
      stream.Write(IPAddress.HostToNetworkOrder(inventoryItemInfoList.Count));
      foreach (IMessage msg in inventoryItemInfoList)
      {
         Serializer.SaveMessage(stream, msg);
      }      
            
   }

   public override void Load(BinaryReader stream)
   {
      if (!bSubMessageFlag)
      {
         int msgID = IPAddress.NetworkToHostOrder(stream.ReadInt32());
         if (msgID != nMsgID)
         {
            throw new XDRException("XXP_LINEPANGPANG_V2_InventoryItemInfoToC.Load() - Invalid message identifier");
         }
      }
               
      // Clearing first makes a repeated Load replace the list rather than append to the items from
      // an earlier call.
      inventoryItemInfoList.Clear();
      // The count is taken as sent, and a zero or negative value skips the loop and leaves the
      // list empty.
      int _count_inventoryItemInfoList = IPAddress.NetworkToHostOrder(stream.ReadInt32());
      for (int _idx_inventoryItemInfoList = 0; _idx_inventoryItemInfoList < _count_inventoryItemInfoList; _idx_inventoryItemInfoList++)
      {
         // A new instance for each element keeps every list entry separate from the others.
         XXP_LINEPANGPANG_V2_InventoryItemInfo msg = new XXP_LINEPANGPANG_V2_InventoryItemInfo();
         Serializer.LoadMessage(stream, msg);
         inventoryItemInfoList.Add(msg);
      }            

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
