/*
 * Drives the Level scene through the Player as a player would: Level.Start waits past the ready
 * countdown, Level.Board overwrites the colours with a pattern that has no runs, plus a few chosen
 * cells, and a drag or touch sets the stage going. Results are polled with Until on the shared
 * static state of Jewel.board, Scoreboard.instance and StageControl.instance. Cells are (x, y) in
 * the 7×7 board, and the hyper checks show colour 5 is Red. PatternScribe takes over the stage's
 * refill colours wherever a cascade must fall into a known layout.
 */
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

/// <summary>The stage's jobs (J1-J7), driven through the Player's Level scene as a player runs them.</summary>
public class StageTests
{
    static Jewel At(int x, int y) { return Jewel.board[x, y]; }

    [Fact]
    public void J1_DragMakesRunThatClearsScoresRefillsAndCascades()
    {
        var p = Level.Start();
        // Row 3 gets 5 5 5 from the drag; then (1,2) and (2,2) fall beside (3,3): 2 2 2.
        Level.Board((0, 3, 5), (1, 3, 5), (2, 4, 5), (1, 2, 2), (2, 2, 2));
        p.Drag(2, 4, 2, 3);
        // The cascade's combo signals that the second run has cleared as well, not just the
        // dragged one.
        Assert.True(p.Until(() => Scoreboard.instance.maxCombo >= 1 && Level.Settled(), 3));
        // 200 a run of three, 220 for the cascade's combo 1.
        Assert.True(Scoreboard.instance.score >= 200 + 220 + 200);
        // The label is compared half a second later, once it has caught up with the score; N0 adds
        // the group separators the label uses.
        p.Wait(0.5f);
        Assert.Equal(Scoreboard.instance.score.ToString("N0"), p.Get<SpriteText>("/Game/Score").Text);
        Level.NoFault();
    }

    [Fact]
    public void J1_TwoTouchesThatMakeNoRunSwapBack()
    {
        var p = Level.Start();
        // The bare pattern has no run, so swapping (3,3) and (4,3) makes none: the same two jewels
        // go back to their cells and nothing scores.
        Level.Board();
        Jewel a = At(3, 3), b = At(4, 3);
        p.Touch(3, 3);
        p.Touch(4, 3);
        Assert.True(p.Until(() => At(3, 3) == b, 1));
        p.Wait(1);
        Assert.Same(a, At(3, 3));
        Assert.Same(b, At(4, 3));
        Assert.Equal(0, Scoreboard.instance.score);
    }

    [Fact]
    public void J1_NoSwapDuringTheReadyCountdown()
    {
        // Starts the scene directly rather than through Level.Start, which would wait out the
        // countdown this test needs to act within.
        CaramelBehaviour.playCount = 6;
        var p = Player.Start("Level", System.IO.TextWriter.Null);
        Assert.True(p.Until(() => StageControl.instance._readyGo[0].active, 5));
        Level.Board((0, 3, 5), (1, 3, 5), (2, 4, 5));
        Jewel a = At(2, 4);
        p.Drag(2, 4, 2, 3);
        p.Wait(0.5f);
        Assert.Same(a, At(2, 4));
        Assert.Equal(0, Scoreboard.instance.score);
    }

    [Fact]
    public void J1_TimeUpRunsTheEndStepThatBlowsLeftoverHypers()
    {
        var p = Level.Start();
        Level.Board();
        At(3, 3).Hyperize(Equipment.Hyper1);
        bool hypersLeft = true;
        // Whenever the stage runs its postProcess hooks, this one records whether any hyper is
        // left, so Until ends once the time-up end step has blasted the Hyper1.
        Level.stage.postProcess.Add(s => hypersLeft = Jewel.board.Cast<Jewel>().Any(j => j && j.hyper));
        Assert.True(p.Until(() => !hypersLeft, 70));
        Assert.Equal("0:00", p.Get<SpriteText>("/Game/Timer").Text);
        Assert.False(Level.stage.inputEnabled);
        Assert.True(Scoreboard.instance.score >= 2000);
        Level.NoFault();
    }

    [Fact]
    public void J2_FourRunMakesHyper1_FiveRunAndCrossingRunsMakeHyper2()
    {
        var p = Level.Start();
        var cases = new[] {
            (new[] { (0, 3, 5), (1, 3, 5), (3, 3, 5), (2, 4, 5) }, 2, 4, Equipment.Hyper1),
            (new[] { (0, 3, 5), (1, 3, 5), (3, 3, 5), (4, 3, 5), (2, 4, 5) }, 2, 4, Equipment.Hyper2),
            (new[] { (0, 3, 5), (1, 3, 5), (2, 1, 5), (2, 2, 5), (3, 3, 5) }, 3, 3, Equipment.Hyper2),
        };
        // Each case drags onto (2,3): four reds in a row give Hyper1 and five give Hyper2. In the
        // third case, dragging (3,3) left makes row 3's three reds cross column 2's three, which
        // also gives Hyper2. The new hyper keeps the run's colour.
        foreach (var (cells, x, y, hyper) in cases)
        {
            // Board recolours whatever jewels are in place, so each case first waits for the
            // previous cascade to settle.
            Assert.True(p.Until(Level.Settled, 3));
            Level.Board(cells);
            p.Drag(x, y, 2, 3);
            Assert.True(p.Until(() => Level.Settled() && Scoreboard.instance.score > 0, 3));
            Assert.Equal(hyper, At(2, 3).equipped);
            Assert.Equal(Jewel.Category.Red, At(2, 3).category);
        }
        Level.NoFault();
    }

    [Fact]
    public void J2_AColumnThatCrossesTwoRowsJoinsThemIntoOneRun()
    {
        var p = Level.Start();
        // The drag clears column 3's yellows; its reds fall beside rows 4 and 5's reds and onto (3,6).
        Level.Board((3, 0, 3), (3, 1, 5), (3, 2, 5), (3, 3, 0), (3, 4, 0), (3, 5, 6), (3, 6, 5), (4, 5, 0),
            (1, 4, 5), (2, 4, 5), (1, 5, 5), (2, 5, 5), (4, 4, 1));
        // Fixes the refill's colours so the score can be asserted exactly.
        Level.stage._scribe = new PatternScribe();
        p.Drag(4, 5, 3, 5);
        Assert.True(p.Until(() => Scoreboard.instance.maxCombo >= 1, 3));
        // 200 for the yellows; then one merged run of seven: 800, and 220 for combo 1.
        Assert.Equal(200 + 800 + 220, Scoreboard.instance.score);
        Level.NoFault();
    }

    /// <summary>Bangs the hyper at (3,3) in a run made by a drag; the cells empty when it has scored.</summary>
    static string Blast(Player p, Equipment hyper, int points)
    {
        Assert.True(p.Until(Level.Settled, 3));
        // Row 3 gets reds at x 1 and 3, and the red dragged up from (2,4) completes a run of three
        // that takes in the hyper at (3,3).
        Level.Board((1, 3, 5), (3, 3, 5), (2, 4, 5));
        At(3, 3).Hyperize(hyper);
        int score = Scoreboard.instance.score;
        p.Drag(2, 4, 2, 3);
        // Reads the board as soon as the blast has scored, while the cleared cells are still
        // empty; Level.Empty lists them as xy, row by row.
        Assert.True(p.Until(() => Scoreboard.instance.score >= score + points, 2));
        return Level.Empty();
    }

    [Fact]
    public void J2_HypersBlastAsHyperBangSays()
    {
        var p = Level.Start();
        // Hyper1: its 8 neighbours (and the run of 3).
        Assert.Equal("22 32 42 13 23 33 43 24 34 44", Blast(p, Equipment.Hyper1, 200 + 2000));
        // Hyper2: its row and column.
        Assert.Equal("30 31 32 03 13 23 33 43 53 63 34 35 36", Blast(p, Equipment.Hyper2, 200 + 3500));
        // Hyper3, touched: every jewel of one colour.
        Assert.True(p.Until(Level.Settled, 3));
        Level.Board();
        At(3, 3).Hyperize(Equipment.Hyper3);
        p.Wait(1);
        // Cast<Jewel>() walks the 2D array in row-major order, so colours[i] is cell (i / 7, i %
        // 7), the same indexing used for cells and empty; (3,3) is 3 * 7 + 3 = 24.
        var colours = Jewel.board.Cast<Jewel>().Select(j => j.category).ToArray();
        var cells = Enumerable.Range(0, 49).Select(i => Jewel.board[i / 7, i % 7]).ToArray();
        int breaks = Scoreboard.instance.breaks;
        p.Touch(3, 3);
        Assert.True(p.Until(() => Scoreboard.instance.breaks > breaks, 2));
        var empty = Enumerable.Range(0, 49).Where(i => !Jewel.board[i / 7, i % 7]).ToList();
        Assert.Contains(3 * 7 + 3, empty);
        // Apart from the touched Hyper3, every emptied cell was one colour, and every jewel of
        // that colour was emptied.
        var hit = empty.Where(i => i != 3 * 7 + 3).Select(i => colours[i]).Distinct().ToList();
        Assert.Single(hit);
        Assert.Equal(colours.Count(c => c == hit[0]), empty.Count - 1);
        Level.NoFault();
    }

    [Fact]
    public void J2_HyperSwappedIntoFourRunBlastsAndLeavesNewHyper1()
    {
        var p = Level.Start();
        Level.Board((0, 3, 5), (1, 3, 5), (3, 3, 5), (2, 4, 5));
        At(2, 4).Hyperize(Equipment.Hyper2);
        p.Drag(2, 4, 2, 3);
        // The log line marks the Hyper2's blast; the four run it sat in still leaves a new Hyper1
        // at (2,3).
        Assert.True(p.Until(() => p.log.Contains("AnimateViolet"), 2));
        Assert.Equal(Equipment.Hyper1, At(2, 3).equipped);
        Level.NoFault();
    }

    [Fact]
    public void J3_CombosChargeFeverAndFullGaugeMakesHyper3()
    {
        var p = Level.Start();
        var fever = StageControl.instance._feverTime;
        bool feverSeen = false, charged = false;
        System.Func<bool> settled = () => {
            charged |= fever._gauge.Value > 0;
            feverSeen |= Scoreboard.instance.feverEnabled;
            return Level.Settled();
        };
        // Makes a run of three at each settle, up to 14 times, and stops once a jewel has become
        // Hyper3. The settled poll also records whether the gauge ever charged and whether fever
        // ever ran.
        for (int i = 0; i < 14; i++)
        {
            Assert.True(p.Until(settled, 10));
            if (Jewel.board.Cast<Jewel>().Any(j => j.equipped == Equipment.Hyper3)) break;
            Level.Board((0, 3, 5), (1, 3, 5), (2, 4, 5));
            p.Drag(2, 4, 2, 3);
        }
        Assert.True(charged);
        Assert.True(feverSeen);
        Assert.Contains(Jewel.board.Cast<Jewel>(), j => j && j.equipped == Equipment.Hyper3);
        Assert.True(p.Until(() => !Scoreboard.instance.feverEnabled, 11));
        Level.NoFault();
    }

    static bool Flashing(Jewel j) { return j.GetComponentsInChildren<Transform>().Any(t => t.name == "Flash"); }

    [Fact]
    public void J4_HintAfterThreeIdleSecondsAndRefreshOfBoardWithoutMove()
    {
        var p = Level.Start();
        Level.Board((0, 3, 5), (1, 3, 5), (2, 4, 5));
        // After 2.5 idle seconds nothing flashes; within 1.5 more, exactly two adjacent jewels
        // flash, and HitTest holds between them.
        p.Wait(2.5f);
        Assert.DoesNotContain(Jewel.board.Cast<Jewel>(), Flashing);
        Assert.True(p.Until(() => Jewel.board.Cast<Jewel>().Count(Flashing) == 2, 1.5f));
        var pair = Jewel.board.Cast<Jewel>().Where(Flashing).ToArray();
        Assert.True(pair[0].IsAdjacent(pair[1]) && pair[0].HitTest(pair[1]));

        // The drag clears column 0's top three; the refill takes the pattern's colours, so Fall finds no
        // move, gives up, and its watchdog refreshes the board once it lands, well before an idle hint.
        Level.Board((0, 0, 2), (0, 1, 2), (1, 2, 2), (0, 2, 5));
        Level.stage._scribe = new PatternScribe();
        p.Drag(1, 2, 0, 2);
        Assert.True(p.Until(() => Level.stage.freeJewels.Count == 0 && Level.Settled(), 2));
        Assert.DoesNotContain(Jewel.board.Cast<Jewel>(), j => j.movable);
        Assert.True(p.Until(() => Jewel.board.Cast<Jewel>().Any(j => j.movable), 1.5f));

        // A new board first read with the pattern has no run and no move: it is read anew at once.
        Assert.True(p.Until(Level.Settled, 3));
        // reads = 49 covers one whole 7×7 board, so NewBoard's first reading follows the pattern.
        // The callback puts each jewel straight at its destination. A move exists right after the
        // call, with no wait, so the board is read anew within NewBoard.
        Level.stage._scribe = new PatternScribe { reads = 49 };
        Level.stage.NewBoard(j => j.transform.localPosition = j.dest);
        Assert.Contains(Jewel.board.Cast<Jewel>(), j => j.movable);
        Level.NoFault();
    }

    /// <summary>Refills with the colours of Level.Board's pattern until its first refill is written,
    /// or for its first reads only.</summary>
    class PatternScribe : Stage.Scribe
    {
        /// <summary>
        /// Set by the first Write; from then on every Read falls through to the base scribe.
        /// </summary>
        bool _written;
        public int reads = int.MaxValue;
        /// <summary>
        /// The colour (x + 2y) % 7 is used while nothing has been written and reads remain. Because
        /// _written || short-circuits, reads stops counting after a write. With reads = 49, the
        /// checks see 49 down to 1 and use the pattern; the 50th sees 0 and goes to base.
        /// </summary>
        public override void Read(Jewel j) { if (_written || reads-- <= 0) base.Read(j); else j.category = (Jewel.Category)((j.x + 2 * j.y) % 7); }
        public override void Write(Stage s) { base.Write(s); _written = true; }
    }

    [Fact]
    public void J5_ItemsBoughtBeforePlayTakeEffect()
    {
        var p = Level.Start(items: CalvirixItem.Plus5sec | CalvirixItem.NewHypers | CalvirixItem.TimePlus
            | CalvirixItem.EasyCombo | CalvirixItem.LastSpurt);
        // With these five items the round lasts 65 seconds, the starting board holds three hypers,
        // and a PlusSec2 jewel appears within 7 seconds.
        Assert.Equal(65, StageControl.instance.duration);
        Assert.Equal(3, Jewel.board.Cast<Jewel>().Count(j => j.hyper));
        Assert.True(p.Until(() => Jewel.board.Cast<Jewel>().Any(j => j && (j.equipped & Equipment.PlusSec2) != 0), 7));
        bool hyper3 = At(2, 4).category == Jewel.Category.Hyper3; // bangs when touched, even made plain
        Level.Board((0, 3, 5), (1, 3, 5), (2, 4, 5));
        // Both drags swap (2,3) and (2,4) to complete row 3's reds; starting from (2,3) keeps the
        // touch off a Hyper3 at (2,4).
        if (hyper3) p.Drag(2, 3, 2, 4); else p.Drag(2, 4, 2, 3);
        p.Wait(0.5f);
        Assert.Equal(3.3f, Scoreboard.COMBO_INTERVAL, 3);
        // Plays the round out, for up to 70 seconds, then expects the score multiplier to reach 2
        // within five more.
        Assert.True(p.Until(() => StageControl.instance.remains == 0, 70));
        Assert.True(p.Until(() => Scoreboard.instance.multiplier == 2, 5));
        Level.NoFault();
    }

    [Fact]
    public void J6_TutorialHoldsTheRoundUntilItsOk()
    {
        // Play counts below 6 bring up the tutorial, and Level.Start then does not wait for the
        // timer. Count 0 shows Page0 and count 5 shows Page6, one page at a time.
        foreach (var (count, page) in new[] { (0, "Page0"), (5, "Page6") })
        {
            var p = Level.Start(count);
            Assert.True(p.Until(() => GameObject.Find("/HelpTip(Clone)/OK"), 5));
            // Three seconds with the tip up leave the timer stopped; only tapping OK starts it and
            // removes the tip.
            p.Wait(3);
            Assert.False(StageControl.instance.updatingTimer);
            Assert.NotNull(GameObject.Find("/HelpTip(Clone)/" + page));
            Assert.Equal(1, GameObject.Find("/HelpTip(Clone)").GetComponentsInChildren<Transform>().Count(t => t.name.StartsWith("Page")));
            p.Do("tap OK");
            Assert.True(p.Until(() => StageControl.instance.updatingTimer, 5));
            Assert.Null(GameObject.Find("/HelpTip(Clone)"));
        }
        Level.NoFault();
    }

    [Fact]
    public void J7_PauseResumeRestartAndQuitThroughTheirButtons()
    {
        var p = Level.Start();
        Level.Board((0, 3, 5), (1, 3, 5), (2, 4, 5));
        p.Do("tap Pause");
        Assert.NotNull(GameObject.Find("/Game/PauseMenu"));
        // While paused, elapsed time stays put and a drag that would make a run scores nothing.
        float elapsed = StageControl.instance.elapsed;
        p.Drag(2, 4, 2, 3);
        p.Wait(2);
        Assert.Equal(elapsed, StageControl.instance.elapsed);
        Assert.Equal(0, Scoreboard.instance.score);
        p.Do("tap Resume");
        Assert.Null(GameObject.Find("/Game/PauseMenu"));
        p.Drag(2, 4, 2, 3);
        p.Wait(1);
        Assert.True(StageControl.instance.elapsed > elapsed);
        Assert.True(Scoreboard.instance.score > 0);

        p.Do("tap Pause");
        p.Do("tap Restart");
        Assert.True(p.Until(() => StageControl.instance.updatingTimer, 5));
        // Restart begins the stage a second time, so the log holds two Stage.Begin lines and the
        // score starts over.
        Assert.Equal(2, p.log.Count(l => l == "Stage.Begin"));
        Assert.Equal(0, Scoreboard.instance.score);
        Assert.Null(GameObject.Find("/Game/PauseMenu"));

        p.Do("tap Pause");
        p.Do("tap Quit");
        // Quitting leaves a friend-ranking packet queued among the scoreboard's pending packets.
        Assert.Contains(Scoreboard.instance.pendingPackets, m => m is XXP_LINEPANGPANG_FriendRankingToS);
        Level.NoFault();
    }
}
