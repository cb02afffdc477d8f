/*
 * Static delegates send log calls either to Unity's Debug methods or to a no-op, depending on
 * Level. The static constructor applies the default level of 3.
 */
using UnityEngine;

/// <summary>
/// Android 로그 처리
/// UnityEngine.Debug.Log -> Logger.Log
/// 0: Log Block
/// 1: LogError only
/// 2: LogWarning + LogError
/// 3: Log + LogWarning + LogError
/// </summary>
public class Logger
{
	public delegate	void	Output(object arg) ;
	
	private static int _level = 3;
		
	/// <summary>
	/// Callers invoke these fields directly, for example Logger.Log(x). Any manual reassignment is
	/// overwritten by the next Level set.
	/// </summary>
	public static Output Log ;
	public static Output LogWarning ;
	public static Output LogError ;
	
	static Logger() {
		Log = new Output(UnityEngine.Debug.Log) ;
		LogWarning = new Output(UnityEngine.Debug.LogWarning) ;
		LogError = new Output(UnityEngine.Debug.LogError) ;		
		Level = _level;
	}
	
	public static int Level {
		get { return _level; }
		// Each level rebinds all three delegates. For example, Level = 1 turns Log and LogWarning
		// into no-ops while LogError still prints. A value outside 0 to 3 is stored but leaves the
		// delegates as they were, and an error is logged.
		set { 
			_level = value; 
			switch (_level)	{							
				case 0:
					Log = new Output(DoNothing);
					LogWarning = new Output(DoNothing) ;
					LogError = new Output(DoNothing);
					break;
				case 1:					
					Log = new Output(DoNothing);
					LogWarning = new Output(DoNothing) ;
					LogError = new Output(UnityEngine.Debug.LogError) ;
					break;
				case 2:
					Log = new Output(DoNothing);
					LogWarning = new Output(UnityEngine.Debug.LogWarning) ;
					LogError = new Output(UnityEngine.Debug.LogError) ;
					break;
				case 3:
					Log = new Output(UnityEngine.Debug.Log) ;
					LogWarning = new Output(UnityEngine.Debug.LogWarning) ;
					LogError = new Output(UnityEngine.Debug.LogError) ;
					break;
				default:
					UnityEngine.Debug.LogError("undefined Log level.");
					break;
			}			
		}
	}

	private static void DoNothing(object arg) {
	}
}
