/// <summary>
/// Marks the stage as the target of skills (Stage's Hint, Refresh, MakeHyper, Lock, Blind, ...).
/// </summary>
public interface ISkills
{
}
