/*
 * Declares a provider that returns the user ID and the IDFA as strings.
 */
namespace Assets.Scripts.Framework.Services.UserService
{
	public interface User : Provider
	{
		string GetUserID();
		string GetIDFA();
    }
}
