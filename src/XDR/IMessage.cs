using System.IO;

namespace XDR
{
   /// <summary>
   /// Base of every protocol message. A message writes its 4-byte big-endian ID ahead of its
   /// fields unless a parent message has set its sub-message flag.
   /// </summary>
   public abstract class IMessage
   {
      public abstract int GetID();
      public abstract string GetName();
      public abstract int GetLength();
      public abstract void Save(BinaryWriter stream);
      public abstract void Load(BinaryReader stream);
      public abstract void SetSubMessageFlag(bool bSubMessageFlag);
      public abstract bool GetSubMessageFlag();
   }
}
