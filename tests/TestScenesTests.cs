using System.IO;
using Host;
using UnityEngine;
using Xunit;

/// <summary>The frame-rate overlay (J27) and the test scenes' scripts (J28), through the Player.</summary>
public class TestScenesTests
{
    [Fact]
    public void FrameRateOverlayShowsOnlyAboveLogLevelZero()
    {
        try
        {
            Player.logLevel = 1;
            var p = Player.Start("Level", TextWriter.Null);
            p.Wait(1.1f);
            Assert.Contains("text    \"FPS = 30\"", p.Show());   // 30 frames in the first game second
            Player.logLevel = 0;
            p = Player.Start("Level", TextWriter.Null);
            p.Wait(1.1f);
            Assert.Null(GameObject.Find("FPS"));
            Assert.DoesNotContain("FPS", p.Show());
        }
        finally { Player.logLevel = 0; }
    }

    [Fact]
    public void TestCounterCountsUpOverTwoSeconds()
    {
        var p = Player.Start("TestCounter", TextWriter.Null);
        Assert.Contains("/TestCounter  \"0\"", p.Show());
        p.Do("wait 2");
        Assert.Contains("/TestCounter  \"" + 2000000.ToString("N0") + "\"", p.Show());
        Assert.Empty(Runtime.exceptions);
    }

    [Fact]
    public void TestItemEffectFiresAPooledEffectAndKeysPlayItemEffects()
    {
        var p = Player.Start("TestItemEffect", TextWriter.Null);
        p.Wait(0.3f);   // the pool has made and put away its effects
        Assert.Null(GameObject.Find("/Effects/Effect"));
        p.Do("tap fire");
        Assert.True(GameObject.Find("/Effects/Effect/Burst").GetComponent<PackedSprite>().IsAnimating());
        p.Do("key A");
        Assert.True(GameObject.Find("/ItemAnimator/PlusOne").animation.isPlaying);
        p.Wait(1.1f);   // both done: the effect back in the pool, PlusOne hidden
        Assert.Null(GameObject.Find("/Effects/Effect"));
        Assert.Null(GameObject.Find("/ItemAnimator/PlusOne"));
        Assert.Empty(Runtime.exceptions);
    }
}
