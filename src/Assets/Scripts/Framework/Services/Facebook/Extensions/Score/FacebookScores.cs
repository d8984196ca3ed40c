/*
 * Declares a read-write fbScore property that the Facebook interface inherits.
 */
namespace Assets.Scripts.Framework.Services.Facebook.Extensions.Score
{
	public interface FacebookScores
	{
		ScoreImplementation fbScore { get; set; }
	}
}
