using System.Net;
using System.IO;
using XDR;
using XDR.Translator;
//protocol define header. Protocol ID is 241407306(0xE63954A)
public sealed class XXP_LINEPANGPANG_CashShopIDToS : XDR.IMessage
{
   
   /** the write/load function doesn't write/read message ID if this flag is true */
   bool bSubMessageFlag;
   
   /// <summary>
   /// Written big-endian ahead of the payload when standalone; Load rejects any other leading
   /// value.
   /// </summary>
   public const int nMsgID = 241407306;

   
   /// <summary>
   /// One byte on the wire, so only values 0 to 255 can be sent.
   /// </summary>
   public byte cashShopID;
   
   
   

   public XXP_LINEPANGPANG_CashShopIDToS()
   {
      bSubMessageFlag = false;
   }

   public override int GetID() 
   {
      return nMsgID;
   }
   
   public override string GetName()
   {
      return "XXP_LINEPANGPANG_CashShopIDToS";
   }
   
   public override int GetLength()
   {
      int nLength = 0;
      if (!bSubMessageFlag)
      {
         // Four ID bytes are added only when Save also writes them, keeping the computed length
         // equal to the bytes written.
         nLength += Serializer.GetIntLength(nMsgID);
      }
         
         nLength += Serializer.GetByteLength(cashShopID);
                  
      return nLength;
   }
   
   public override void Save(BinaryWriter stream)
   {
      if (!bSubMessageFlag)
      {
         stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
      }          
      
      Serializer.SaveByte(stream, cashShopID);         
                  
   }

   public override void Load(BinaryReader stream)
   {
      if (!bSubMessageFlag)
      {
         // The incoming ID is converted from network order before comparing, mirroring the write
         // in Save.
         int msgID = IPAddress.NetworkToHostOrder(stream.ReadInt32());
         if (msgID != nMsgID)
         {
            throw new XDRException("XXP_LINEPANGPANG_CashShopIDToS.Load() - Invalid message identifier");
         }
      }
              
      cashShopID = Serializer.LoadByte(stream);                  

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
