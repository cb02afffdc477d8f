using System.Net;
using System.IO;
using XDR;
using XDR.Translator;
//protocol define header. Protocol ID is 103149754(0x625F0BA)
public sealed class XXP_LINEPANGPANG_CoinToC : XDR.IMessage
{
   
   /** the write/load function doesn't write/read message ID if this flag is true */
   bool bSubMessageFlag;
   
   /// <summary>
   /// Written big-endian as the leading four bytes of a standalone message; Load throws if the
   /// value read differs.
   /// </summary>
   public const int nMsgID = 103149754;

   
   public uint cash;
   
   
   

   public XXP_LINEPANGPANG_CoinToC()
   {
      bSubMessageFlag = false;
   }

   public override int GetID() 
   {
      return nMsgID;
   }
   
   public override string GetName()
   {
      return "XXP_LINEPANGPANG_CoinToC";
   }
   
   public override int GetLength()
   {
      int nLength = 0;
      if (!bSubMessageFlag)
      {
         // Counted only when the ID is written, keeping the length equal to what Save emits.
         nLength += Serializer.GetIntLength(nMsgID);
      }
         
         nLength += Serializer.GetUIntLength(cash);
                  
      return nLength;
   }
   
   public override void Save(BinaryWriter stream)
   {
      if (!bSubMessageFlag)
      {
         stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
      }          
      
      // The unsigned value is written as-is with no sign, and LoadUInt reads it back the same way.
      Serializer.SaveUInt(stream, cash);         
                  
   }

   public override void Load(BinaryReader stream)
   {
      if (!bSubMessageFlag)
      {
         // The ID is converted from network order after ReadInt32 before checking it against
         // nMsgID.
         int msgID = IPAddress.NetworkToHostOrder(stream.ReadInt32());
         if (msgID != nMsgID)
         {
            throw new XDRException("XXP_LINEPANGPANG_CoinToC.Load() - Invalid message identifier");
         }
      }
              
      cash = Serializer.LoadUInt(stream);                  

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
