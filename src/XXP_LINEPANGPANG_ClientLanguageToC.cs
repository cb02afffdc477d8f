using System.Net;
using System.IO;
using XDR;
using XDR.Translator;
//protocol define header. Protocol ID is 104766698(0x63E9CEA)
public sealed class XXP_LINEPANGPANG_ClientLanguageToC : XDR.IMessage
{
   
   /** the write/load function doesn't write/read message ID if this flag is true */
   bool bSubMessageFlag;
   
   /// <summary>
   /// Sent big-endian as the first four bytes unless this is a sub-message; Load throws on any
   /// mismatch.
   /// </summary>
   public const int nMsgID = 104766698;

   
   public int errCode;
   
   
   

   public XXP_LINEPANGPANG_ClientLanguageToC()
   {
      bSubMessageFlag = false;
   }

   public override int GetID() 
   {
      return nMsgID;
   }
   
   public override string GetName()
   {
      return "XXP_LINEPANGPANG_ClientLanguageToC";
   }
   
   public override int GetLength()
   {
      int nLength = 0;
      if (!bSubMessageFlag)
      {
         // Counted only when the ID is written, so GetLength agrees with Save in both sub-message
         // and standalone form.
         nLength += Serializer.GetIntLength(nMsgID);
      }
         
         nLength += Serializer.GetIntLength(errCode);
                  
      return nLength;
   }
   
   public override void Save(BinaryWriter stream)
   {
      if (!bSubMessageFlag)
      {
         stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
      }          
      
      // The single payload field follows the ID directly; Load reads it back at the same offset.
      Serializer.SaveInt(stream, errCode);         
                  
   }

   public override void Load(BinaryReader stream)
   {
      if (!bSubMessageFlag)
      {
         // ReadInt32 is little-endian, so the value is converted from network order before the
         // check against nMsgID.
         int msgID = IPAddress.NetworkToHostOrder(stream.ReadInt32());
         if (msgID != nMsgID)
         {
            throw new XDRException("XXP_LINEPANGPANG_ClientLanguageToC.Load() - Invalid message identifier");
         }
      }
              
      errCode = Serializer.LoadInt(stream);                  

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
