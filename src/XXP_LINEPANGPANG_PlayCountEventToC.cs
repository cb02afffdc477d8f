/*
 * Carries two unsigned shorts, an unsigned int and a text string as one message. GetLength, Save
 * and Load must visit hp, remainHPSec, cash and desc in the same order, because the stream holds
 * no field names and a reader relies on position alone. When the sub-message flag is false, each
 * method also handles a leading message ID, which Load checks against nMsgID.
 */
using System.Net;
using System.IO;
using XDR;
using XDR.Translator;
//protocol define header. Protocol ID is 60090986(0x394EA6A)
public sealed class XXP_LINEPANGPANG_PlayCountEventToC : XDR.IMessage
{
   
   /** the write/load function doesn't write/read message ID if this flag is true */
   bool bSubMessageFlag;
   
   public const int nMsgID = 60090986;

   
   public ushort hp;
   public ushort remainHPSec;
   public uint cash;
   public string desc;
   
   
   

   public XXP_LINEPANGPANG_PlayCountEventToC()
   {
      bSubMessageFlag = false;
   }

   public override int GetID() 
   {
      return nMsgID;
   }
   
   public override string GetName()
   {
      return "XXP_LINEPANGPANG_PlayCountEventToC";
   }
   
   public override int GetLength()
   {
      int nLength = 0;
      if (!bSubMessageFlag)
      {
         nLength += Serializer.GetIntLength(nMsgID);
      }
         
         nLength += Serializer.GetUShortLength(hp);
         nLength += Serializer.GetUShortLength(remainHPSec);
         nLength += Serializer.GetUIntLength(cash);
         // The string's size depends on its contents under the named encoding, so GetLength
         // reflects desc only as it stands at the time of the call and should be called after desc
         // is set.
         nLength += Serializer.GetStringLength(desc, "utf-8");
                  
      return nLength;
   }
   
   public override void Save(BinaryWriter stream)
   {
      if (!bSubMessageFlag)
      {
         stream.Write(IPAddress.HostToNetworkOrder(nMsgID));
      }          
      
      Serializer.SaveUShort(stream, hp);         
      Serializer.SaveUShort(stream, remainHPSec);         
      Serializer.SaveUInt(stream, cash);         
      // The encoding name must match the one used in Load, or the bytes would be read back as
      // different characters.
      Serializer.SaveString(stream, desc, "utf-8");         
                  
   }

   public override void Load(BinaryReader stream)
   {
      if (!bSubMessageFlag)
      {
         int msgID = IPAddress.NetworkToHostOrder(stream.ReadInt32());
         if (msgID != nMsgID)
         {
            // The exception is thrown before any field is assigned, so a rejected stream leaves
            // the previous values in place.
            throw new XDRException("XXP_LINEPANGPANG_PlayCountEventToC.Load() - Invalid message identifier");
         }
      }
              
      hp = Serializer.LoadUShort(stream);                  
      remainHPSec = Serializer.LoadUShort(stream);                  
      cash = Serializer.LoadUInt(stream);                  
      desc = Serializer.LoadString(stream, "utf-8");                  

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
