/*
 * Turns a set of purchased item flags into work done on a Stage. The constructor queues task
 * delegates and passive skills according to the flags, then notifies every registered listener. As
 * a stage reaction, React runs one queued task per call, in queue order, once the stage has
 * started, and removes itself from the stage when the queue is empty.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ItemSettings : Skills.RandomSelector, Stage.IReaction
{
    readonly List<Stage.IPassive> _passives = new List<Stage.IPassive>();
    readonly List<Action<Stage>> _tasks = new List<Action<Stage>>();

    public ItemSettings(CalvirixItem itemBits)
    {
        // With no flags, nothing is queued and the first React removes this reaction; listeners
        // are still notified with the zero value.
        if(itemBits != 0) Configure(itemBits);

        foreach(IItemListener listener in _listeners)
        {
            listener.OnNotified(itemBits);
        }
    }

    /// <summary>
    /// Static, so a listener registered once is notified for every ItemSettings built afterwards
    /// until it is removed.
    /// </summary>
    static readonly List<IItemListener> _listeners = new List<IItemListener>();
    public static void AddListener(IItemListener listener)
    {
        _listeners.Add(listener);
    }

    public static void RemoveListener(IItemListener listener)
    {
        _listeners.Remove(listener);
    }

    void Configure(CalvirixItem bits)
    {
        if(bits.HasFlag(CalvirixItem.NewHypers)) _tasks.Add(NewHypers);
		if(bits.HasFlag(CalvirixItem.Plus5sec)) _tasks.Add(Plus5sec);
		if(bits.HasFlag(CalvirixItem.BonusScore)) _tasks.Add(BonusScore);

        // InsertPassives is queued after the flag tasks, so the passives are added on a later
        // React than the time or hyper changes.
        _tasks.Add(InsertPassives);

        if(bits.HasFlag(CalvirixItem.ColorSplash)) _passives.Add(new Skills.ColorSplashInserter());
        if(bits.HasFlag(CalvirixItem.TimePlus)) _passives.Add(new Skills.TimePlusInserter());
        if(bits.HasFlag(CalvirixItem.SpecialBonus)) { }
        if(bits.HasFlag(CalvirixItem.Combination)) 
        {
            // Combination adds one of each inserter on top of any added for ColorSplash or
            // TimePlus, so the same inserter type can appear twice.
            _passives.Add(new Skills.ColorSplashInserter());
            _passives.Add(new Skills.TimePlusInserter());
        }

        if(bits.HasFlag(CalvirixItem.Multiplier)) _passives.Add(new Skills.MultiplierInserter());
    }

    void InsertPassives(Stage s)
    {
        foreach(Stage.IPassive passive in _passives)
        {
            s.AddLast(passive);
        }
    }

    public void React(Stage s)
    {
        if (_tasks.Count == 0) 
        {
            s.Remove(this);
            return;
        }

        // Before the stage starts, the task stays queued and is tried again on the next React.
        if (!s.started) return;

        _tasks[0](s);
        _tasks.RemoveAt(0);
    }

	void Plus5sec(Stage s)
	{
		Logger.LogWarning("Plus5sec");
        s._controls.duration = 65;
	}

	void BonusScore(Stage s)
	{
	}

    void NewHypers(Stage s)
    {
		Equipment[] equips = {Equipment.Hyper1, Equipment.Hyper3, Equipment.Hyper2};
		int count = 3;

        Logger.LogWarning("new hypers : " + count);

        while (count-- > 0)
        {
            var jewel = this.Select();
            if (jewel)
            {
                jewel.Hyperize(equips[UnityEngine.Random.Range(0, equips.Length)]);
            }
            else
            {
                Logger.LogWarning("unable to hyperize");
            }
        }
    }

	void Special10(Stage s)
	{
		Equipment[] equips = {Equipment.Hyper1, Equipment.Hyper3, Equipment.Hyper2};
		int count = 10;

	    Logger.LogWarning("special10");
        Collect(_jewels);

        while (count-- > 0)
        {
            var jewel = this.Select();
            if (jewel)
            {
                jewel.Hyperize(equips[UnityEngine.Random.Range(0, equips.Length)]);
            }
            else
            {
                Logger.LogWarning("unable to hyperize");
            }
        }
	}

    void ClearAll(Stage s)
    {
        s.postProcess.Add(ss => ss.AddFirst(new Skills.ClearAll()));
    }
}
