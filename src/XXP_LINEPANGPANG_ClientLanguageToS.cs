/*
 * Carries a user number and a language type as one message. GetLength, Save and Load each go over
 * the same two fields in the same order, userNo then langType, after an optional leading message
 * ID. The instance's sub-message flag decides for all three whether that ID is counted, written
 * and checked, so the writing side and the reading side must set it the same way.
 */
using System.Net;
using System.IO;
using XDR;
using XDR.Translator;
//protocol define header. Protocol ID is 2018026(0x1ECAEA)
public sealed class XXP_LINEPANGPANG_ClientLanguageToS : XDR.IMessage
{
   
   /** the write/load function doesn't write/read message ID if this flag is true */
   bool bSubMessageFlag;
   
   public const int nMsgID = 2018026;

   
   public long userNo;
   public sbyte langType;
   
   
   

   public XXP_LINEPANGPANG_ClientLanguageToS()
   {
      bSubMessageFlag = false;
   }

   public override int GetID() 
   {
      return nMsgID;
   }
   
   public override string GetName()
   {
      return "XXP_LINEPANGPANG_ClientLanguageToS";
   }
   
   public override int GetLength()
   {
      int nLength = 0;
      // The ID is counted only when Save will also write it, which keeps the reported length equal
      // to the bytes produced.
      if (!bSubMessageFlag)
      {
         nLength += Serializer.GetIntLength(nMsgID);
      }
         
         nLength += Serializer.GetLongLength(userNo);
         nLength += Serializer.GetSByteLength(langType);
                  
      return nLength;
   }
   
   public override void Save(BinaryWriter stream)
   {
      if (!bSubMessageFlag)
      {
         // HostToNetworkOrder puts the ID into big-endian order, and Load undoes this with
         // NetworkToHostOrder before comparing.
         stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
      }          
      
      Serializer.SaveLong(stream, userNo);         
      Serializer.SaveSByte(stream, langType);         
                  
   }

   public override void Load(BinaryReader stream)
   {
      if (!bSubMessageFlag)
      {
         int msgID = IPAddress.NetworkToHostOrder(stream.ReadInt32());
         // A mismatch means the stream holds some other message, so loading stops before any field
         // is overwritten.
         if (msgID != nMsgID)
         {
            throw new XDRException("XXP_LINEPANGPANG_ClientLanguageToS.Load() - Invalid message identifier");
         }
      }
              
      userNo = Serializer.LoadLong(stream);                  
      langType = Serializer.LoadSByte(stream);                  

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
