/*
 * Declares the lifecycle hooks Awake, Start and Destroy that the service interfaces here inherit.
 */
namespace Assets.Scripts.Framework.Services
{
	public interface Provider
	{
		void Awake();
		void Start();
		void Destroy();
	}
}
