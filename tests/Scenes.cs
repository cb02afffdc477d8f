using System.Globalization;
using System.IO;
using Host;
using UnityEngine;
using Xunit;

// The engine stand-in is one global state: tests run one at a time, each on a fresh scene.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The Player's Level scene as the stage tests drive it.</summary>
static class Level
{
    /// <summary>A fresh Level scene; with no tutorial (play count 6), run until the round's timer runs.</summary>
    public static Player Start(int playCount = 6, CalvirixItem items = CalvirixItem.None)
    {
        CaramelBehaviour.playCount = playCount;
        ItemShop.items = items;
        var p = Player.Start("Level", TextWriter.Null);
        if (playCount >= 6) Assert.True(p.Until(() => StageControl.instance.updatingTimer && Settled(), 10));
        return p;
    }

    public static Stage stage { get { return StageControl.instance._stage; } }

    /// <summary>Every cell holds a landed jewel and nothing moves.</summary>
    public static bool Settled()
    {
        foreach (var j in Jewel.board) if (!j || !j.landed || j.swapping) return false;
        return Jewel.fallingCount == 0;
    }

    /// <summary>Colours the board (x + 2y) % 7, which has no run and no move, then the cells given;
    /// hypers become plain.</summary>
    public static void Board(params (int x, int y, int c)[] cells)
    {
        var c = new int[7, 7];
        for (int x = 0; x < 7; x++) for (int y = 0; y < 7; y++) c[x, y] = (x + 2 * y) % 7;
        foreach (var s in cells) c[s.x, s.y] = s.c;
        for (int x = 0; x < 7; x++)
            for (int y = 0; y < 7; y++)
            {
                Jewel.board[x, y].category = (Jewel.Category)c[x, y];
                Jewel.board[x, y].Dispatch();
            }
    }

    static string Point(int x, int y)
    {
        var p = Player.Cell(x, y);
        return string.Format(CultureInfo.InvariantCulture, "{0} {1}", p.x, p.y);
    }

    /// <summary>A typed drag from one cell to another.</summary>
    public static void Drag(this Player p, int x1, int y1, int x2, int y2) { p.Do("drag " + Point(x1, y1) + " " + Point(x2, y2)); }

    /// <summary>A typed touch on a cell.</summary>
    public static void Touch(this Player p, int x, int y) { p.Do("touch " + Point(x, y)); }

    /// <summary>The cells left empty (x, y), as a sorted text.</summary>
    public static string Empty()
    {
        var s = "";
        for (int y = 0; y < 7; y++) for (int x = 0; x < 7; x++) if (!Jewel.board[x, y]) s += x + "" + y + " ";
        return s.Trim();
    }

    public static void NoFault() { Assert.Empty(Runtime.exceptions); }
}
