using System;


//Simple wrapper for a highscore service -> can use GPGS, Firebase, Twitter etc
namespace Assets.Scripts.Framework.Services.HiScore 
{
	/// <summary>
	/// Scores are long throughout; listeners receive the same long type.
	/// </summary>
	public interface HighScore : Provider
	{
	    void NewScore(long score);
		long GetHighScore();
		
		//listener callbacks
		void AddListener(Action<long> listener);
		void RemoveListener(Action<long> listener);
	}

}
