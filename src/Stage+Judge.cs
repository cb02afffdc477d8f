/*
 * Defines the scribe hooks Stage calls while building, matching and refilling the board; Scribe
 * leaves most empty, but Write(Stage) hands the free jewels to the judge, drops each into play and
 * empties the free list, and Read resets a category to Max.
 */
using System;
using UnityEngine;

public partial class Stage {
  #region "IScribe"
  public interface IScribe {
    void Begin();
    void Write(Jewel j);
    void Write(Stage.Match m, IJudge j);
    void Write(Stage s);
    void Read(Jewel j);
    void Play(Stage s);
  }

  #region "Scribe"
  [Serializable]
  public class Scribe: IScribe {
    public virtual void Begin() {
    }
    public virtual void Write(Jewel j)  {
    }
    public virtual void Write(Stage.Match m, IJudge j) {
    }
    public virtual void Write(Stage s) {
      s.judge.AttachNewItems(s.freeJewels);
      foreach (Jewel j in s.freeJewels) {
        j.Dispatch();
        j.FreeFall();
      }

      s.freeJewels.Clear();
    }
    public virtual void Read(Jewel j) {
      j.category  = Jewel.Category.Max;
    }

    public virtual void Play(Stage s) {
    }
  }
  #endregion
  #endregion
}
