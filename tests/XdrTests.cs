/*
 * Checks that XDR messages save to exactly GetLength() bytes and load back through Registry into a
 * copy that saves to the same bytes. It also checks that Load rejects wrong IDs, and a reflection
 * filler lets one loop cover every registered type.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using XDR;
using Xunit;

/// <summary>
/// The XDR runtime and the protocol messages: framing, round trips, wrong IDs and the ID registry.
/// </summary>
public class XdrTests
{
   static BinaryReader Reader(byte[] bytes)
   {
      return new BinaryReader(new MemoryStream(bytes));
   }

   [Fact]
   public void NoticeListRoundTripsWithItsLength()
   {
      var list = new XXP_LINEPANGPANG_V3_NoticeListToC();
      // A sequence number beyond 32 bits, non-ASCII titles and an empty URL exercise the long and
      // string encodings.
      list.noticeList.AddLast(new XXP_LINEPANGPANG_V3_NoticeInfo { llNoticeSeq = 1L << 40, nNoticeType = 3, strTitle = "공지", strContent = "本文", strUrl = "" });
      list.noticeList.AddLast(new XXP_LINEPANGPANG_V3_NoticeInfo { llNoticeSeq = 2, nOrders = -1, strTitle = "b", strContent = "c", strUrl = "http://localhost/" });
      int length = list.GetLength();
      byte[] bytes = Registry.Save(list);
      Assert.Equal(length, bytes.Length);
      var back = (XXP_LINEPANGPANG_V3_NoticeListToC)Registry.Load(Reader(bytes));
      Assert.Equal(new[] { "공지", "b" }, back.noticeList.Select(n => n.strTitle));
      Assert.Equal(1L << 40, back.noticeList.First.Value.llNoticeSeq);
      // Saving the loaded copy again checks that every field survived, not only the ones asserted
      // above.
      Assert.Equal(bytes, Registry.Save(back));

      // The worked example in XXP_LINEPANGPANG_V2_InventoryItemInfoToC: 4 + 6 = 10 bytes, 14 with the ID.
      var inventory = new XXP_LINEPANGPANG_V2_InventoryItemInfoToC();
      for (byte i = 1; i <= 3; i++)
      {
         // After the four-byte count 0,0,0,3, each item adds two bytes: inventoryIndex, then
         // lvLimit.
         inventory.inventoryItemInfoList.Add(new XXP_LINEPANGPANG_V2_InventoryItemInfo { inventoryIndex = i, lvLimit = (byte)(i * 10) });
      }
      Assert.Equal(new byte[] { 0x0D, 0xEE, 0x7E, 0x7A, 0, 0, 0, 3, 1, 10, 2, 20, 3, 30 }, Registry.Save(inventory));
   }

   [Fact]
   public void LoadRejectsAnotherMessagesId()
   {
      byte[] coin = Registry.Save(new XXP_LINEPANGPANG_CoinToC { cash = 5 });
      // Instance Load reads the leading ID and throws when it belongs to another message type.
      Assert.Throws<XDRException>(() => new XXP_LINEPANGPANG_V3_NoticeListToC().Load(Reader(coin)));
      // An ID with no registered type also throws.
      Assert.Throws<XDRException>(() => Registry.Load(Reader(new byte[] { 0, 0, 0, 1 })));
   }

   [Fact]
   public void EveryRegisteredIdRoundTrips()
   {
      // Guards against an empty registry letting the loop pass without checking anything.
      Assert.True(Registry.types.Count > 80);
      foreach (var pair in Registry.types)
      {
         var msg = (IMessage)Activator.CreateInstance(pair.Value);
         Assert.Equal(pair.Key, msg.GetID());
         Fill(msg);
         int length = msg.GetLength();
         byte[] bytes = Registry.Save(msg);
         Assert.Equal(length, bytes.Length);
         IMessage back = Registry.Load(Reader(bytes));
         Assert.IsType(pair.Value, back);
         Assert.Equal(bytes, Registry.Save(back));
      }
   }

   /// <summary>Sets every field to a non-default value and puts one filled entry in each list.</summary>
   static void Fill(object msg)
   {
      foreach (FieldInfo f in msg.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
      {
         Type t = f.FieldType;
         // A non-ASCII character in every string exercises multi-byte text, and the field name
         // keeps the values distinct.
         if (t == typeof(string)) f.SetValue(msg, "é " + f.Name);
         else if (t == typeof(bool)) f.SetValue(msg, true);
         else if (t.IsPrimitive) f.SetValue(msg, Convert.ChangeType(100 + f.Name.Length, t));
         else if (typeof(IMessage).IsAssignableFrom(t)) Fill(f.GetValue(msg));
         else
         {
            // Other fields are treated as generic collections of element type e and filled through
            // Add or, failing that, AddLast.
            Type e = t.GetGenericArguments()[0];
            object item = e.IsPrimitive ? Convert.ChangeType(7, e) : Activator.CreateInstance(e);
            if (!e.IsPrimitive) Fill(item);
            (t.GetMethod("Add", new[] { e }) ?? t.GetMethod("AddLast", new[] { e })).Invoke(f.GetValue(msg), new[] { item });
         }
      }
   }
}
