using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using UnityEngine;
using Xunit;

/// <summary>
/// J26: the asset download queue (UDownload, UDownloadList) over file:// URLs on this machine.
/// </summary>
public class DownloadTests
{
    static string NewFolder()
    {
        var dir = Path.Combine(Path.GetTempPath(), "udl-" + Path.GetRandomFileName());
        Directory.CreateDirectory(dir);
        return dir;
    }

    static void Drain()
    {
        // At most 100 iterations while work remains; the assert after the loop then fails if the
        // queue was still busy.
        for (int i = 0; i < 100 && UDownload.Iterate(); i++) { }
        Assert.False(UDownload.Iterate());
    }

    [Fact]
    public void QueuedFileReachesItsCompleterAndAMissingOneFails()
    {
        Runtime.Reset();
        var dir = NewFolder();
        File.WriteAllBytes(Path.Combine(dir, "a.bin"), new byte[] { 1, 2, 3 });
        byte[] got = null;
        string error = "unset";
        // Each completer records the queue state it ran in: the test expects Downloading for the
        // file that was read and Cancelled for the one that failed.
        var states = new List<UDownload.State>();
        UDownload.Queue("file://" + dir + "/a.bin", www => { got = www.bytes; states.Add(UDownload._state); });
        UDownload.Queue("file://" + dir + "/missing.bin", www => { error = www.error; states.Add(UDownload._state); });
        Drain();
        Assert.Equal(new byte[] { 1, 2, 3 }, got);
        Assert.NotNull(error);
        Assert.Equal(new[] { UDownload.State.Downloading, UDownload.State.Cancelled }, states);
    }

    [Fact]
    public void ListBundleExtractsZippedItemsAndSkipsThemOnceCached()
    {
        Runtime.Reset();
        var dir = NewFolder();
        Application.temporaryCachePath = NewFolder();
        var listObject = new GameObject("list");
        var list = listObject.AddComponent<UDownloadList>();
        list._immediate = true;
        list._items = new List<UDownloadList.Item> { new UDownloadList.Item("data/a.bytes", 3, UDownloadList.Bundle.ZippedRaw) };
        // The list bundle's main asset is this object, found by the file name list.unity3d; the
        // file's text only has to be readable.
        AssetBundle.Register("list.unity3d", listObject);
        File.WriteAllText(Path.Combine(dir, "list.unity3d"), "bundle");
        // The item data/a.bytes is fetched from this file: the item path with its slash as an
        // underscore, plus .bytes.unity3d.
        using (var zip = ZipFile.Open(Path.Combine(dir, "data_a.bytes.bytes.unity3d"), ZipArchiveMode.Create))
        using (var entry = new StreamWriter(zip.CreateEntry("a.bytes").Open()))
        {
            entry.Write("hello");
        }

        var loaded = new List<string>();
        // A string is the extracted file's path; anything else counts as failed.
        System.Action<string, object> load = (path, data) => loaded.Add(path + "=" + (data is string f ? File.ReadAllText(f) : "failed"));
        UDownload.QueueList("file://" + dir + "/list.unity3d", null, load);
        Drain();
        Assert.Equal(new[] { "data/a.bytes=hello" }, loaded);

        // The source is gone: the second pass can only take the extracted copy from the cache.
        File.Delete(Path.Combine(dir, "data_a.bytes.bytes.unity3d"));
        list._items = new List<UDownloadList.Item> { new UDownloadList.Item("data/a.bytes", 3, UDownloadList.Bundle.ZippedRaw) };
        UDownload.QueueList("file://" + dir + "/list.unity3d", null, load);
        Drain();
        Assert.Equal(new[] { "data/a.bytes=hello", "data/a.bytes=hello" }, loaded);

        // A missing item fails; the evaluator holds the next one back once, and the next Iterate
        // asks again.
        list._items = new List<UDownloadList.Item> { new UDownloadList.Item("data/gone.bytes", 3, UDownloadList.Bundle.ZippedRaw),
            new UDownloadList.Item("data/a.bytes", 3, UDownloadList.Bundle.ZippedRaw) };
        int asked = 0;
        // Null only on the first ask for data/a.bytes (asked goes from 0 to 1), and true for every
        // other call.
        UDownload.QueueList("file://" + dir + "/list.unity3d", null, load, path => path == "data/a.bytes" && asked++ == 0 ? (bool?)null : true);
        Drain();
        Assert.Equal(new[] { "data/gone.bytes=failed", "data/a.bytes=hello" }, loaded.GetRange(2, 2));
    }
}
