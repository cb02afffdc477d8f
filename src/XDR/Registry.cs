using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

namespace XDR
{
   /// <summary>
   /// Maps a message ID to its class, for whatever receives bytes. The table holds every message
   /// class of this assembly under its nMsgID.
   /// </summary>
   public static class Registry
   {
      public static readonly Dictionary<int, Type> types = typeof(IMessage).Assembly.GetTypes()
         .Where(t => t.IsSubclassOf(typeof(IMessage)) && !t.IsAbstract)
         .ToDictionary(t => (int)t.GetField("nMsgID").GetRawConstantValue());

      /// <summary>
      /// Reads the message that starts at the stream's position: the ID is peeked, the registered
      /// class created, and its Load reads the ID again with the fields.
      /// </summary>
      public static IMessage Load(BinaryReader stream)
      {
         int id = IPAddress.NetworkToHostOrder(stream.ReadInt32());
         stream.BaseStream.Position -= 4;
         Type type;
         if (!types.TryGetValue(id, out type))
         {
            throw new XDRException("Registry.Load() - Unknown message identifier " + id);
         }
         IMessage msg = (IMessage)Activator.CreateInstance(type);
         msg.Load(stream);
         return msg;
      }

      /// <summary>The message as it goes on the wire, its ID first.</summary>
      public static byte[] Save(IMessage msg)
      {
         MemoryStream stream = new MemoryStream();
         msg.Save(new BinaryWriter(stream));
         return stream.ToArray();
      }
   }
}
