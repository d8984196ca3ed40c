/*
 * A Facebook user record carrying a score, as filled by ScoreImplementation.
 */
namespace Assets.Scripts.Framework.Services.Facebook.Extensions.Score
{
    public class ScoredFBUser : FBUser
    {
        public long Score;
    }
}
