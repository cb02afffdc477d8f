/*
 * Turns each field type into network-order bytes and back, and reports how many bytes each takes,
 * for message classes whose GetLength, Save and Load call the matching trio. Unsigned values reuse
 * the signed writers by casting, so their bit patterns pass through unchanged. The three *Message
 * helpers drop the nested ID by setting the nested message's flag before delegating to it.
 */
using System.IO;
using System.Net;
using System.Text;

namespace XDR.Translator
{
   /// <summary>
   /// Field encoding shared by every message: multi-byte values big-endian, byte and sbyte one
   /// byte, ushort two, int, uint and bool four, long and ulong eight; a string is its byte count
   /// as an int followed by the bytes in the given encoding; a sub-message is its fields alone,
   /// without its ID. Each Get*Length returns what the matching Save* writes.
   /// </summary>
   public static class Serializer
   {
      public static int GetIntLength(int value) { return 4; }
      public static int GetUIntLength(uint value) { return 4; }
      public static int GetLongLength(long value) { return 8; }
      public static int GetULongLength(ulong value) { return 8; }
      public static int GetByteLength(byte value) { return 1; }
      public static int GetSByteLength(sbyte value) { return 1; }
      public static int GetUShortLength(ushort value) { return 2; }
      public static int GetBooleanLength(bool value) { return 4; }

      public static int GetStringLength(string value, string encoding)
      {
         // A null value counts as empty and costs only the 4-byte count. Bytes are counted, not
         // characters, so "é" in utf-8 gives 4 + 2 = 6.
         return 4 + Encoding.GetEncoding(encoding).GetByteCount(value ?? "");
      }

      public static int GetMessageLength(IMessage value)
      {
         // With the flag set, the nested GetLength leaves out its 4 ID bytes, which matches what
         // SaveMessage writes.
         value.SetSubMessageFlag(true);
         return value.GetLength();
      }

      public static void SaveInt(BinaryWriter stream, int value) { stream.Write(IPAddress.HostToNetworkOrder(value)); }
      /// <summary>
      /// The unchecked cast keeps the bit pattern: 4000000000 goes out as the int -294967296, whose
      /// bytes are EE 6B 28 00.
      /// </summary>
      public static void SaveUInt(BinaryWriter stream, uint value) { SaveInt(stream, (int)value); }
      public static void SaveLong(BinaryWriter stream, long value) { stream.Write(IPAddress.HostToNetworkOrder(value)); }
      public static void SaveULong(BinaryWriter stream, ulong value) { SaveLong(stream, (long)value); }
      public static void SaveByte(BinaryWriter stream, byte value) { stream.Write(value); }
      public static void SaveSByte(BinaryWriter stream, sbyte value) { stream.Write(value); }
      /// <summary>
      /// 65535 casts to short -1 and goes out as FF FF; LoadUShort casts it back to 65535.
      /// </summary>
      public static void SaveUShort(BinaryWriter stream, ushort value) { stream.Write(IPAddress.HostToNetworkOrder((short)value)); }
      /// <summary>
      /// true goes out as 00 00 00 01 and false as four zeros; LoadBoolean takes any nonzero int as
      /// true.
      /// </summary>
      public static void SaveBoolean(BinaryWriter stream, bool value) { SaveInt(stream, value ? 1 : 0); }

      public static void SaveString(BinaryWriter stream, string value, string encoding)
      {
         byte[] bytes = Encoding.GetEncoding(encoding).GetBytes(value ?? "");
         // The count is the encoded byte length, so LoadString reads exactly that many bytes
         // without knowing the text's length in characters.
         SaveInt(stream, bytes.Length);
         stream.Write(bytes);
      }

      public static void SaveMessage(BinaryWriter stream, IMessage value)
      {
         value.SetSubMessageFlag(true);
         value.Save(stream);
      }

      public static int LoadInt(BinaryReader stream) { return IPAddress.NetworkToHostOrder(stream.ReadInt32()); }
      public static uint LoadUInt(BinaryReader stream) { return (uint)LoadInt(stream); }
      public static long LoadLong(BinaryReader stream) { return IPAddress.NetworkToHostOrder(stream.ReadInt64()); }
      public static ulong LoadULong(BinaryReader stream) { return (ulong)LoadLong(stream); }
      public static byte LoadByte(BinaryReader stream) { return stream.ReadByte(); }
      public static sbyte LoadSByte(BinaryReader stream) { return stream.ReadSByte(); }
      public static ushort LoadUShort(BinaryReader stream) { return (ushort)IPAddress.NetworkToHostOrder(stream.ReadInt16()); }
      public static bool LoadBoolean(BinaryReader stream) { return LoadInt(stream) != 0; }

      public static string LoadString(BinaryReader stream, string encoding)
      {
         int count = LoadInt(stream);
         // A zero count yields an empty string, never null.
         return Encoding.GetEncoding(encoding).GetString(stream.ReadBytes(count));
      }

      public static void LoadMessage(BinaryReader stream, IMessage value)
      {
         value.SetSubMessageFlag(true);
         value.Load(stream);
      }
   }
}
