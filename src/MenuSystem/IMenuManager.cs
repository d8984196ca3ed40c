namespace MenuSystem
{
	/// <summary>
	/// What a menu may ask of the stack that holds it.
	/// </summary>
	public interface IMenuManager
	{
		Menu rootMenu { get; }
		Menu activeMenu { get; }

		void Pop();
		void PopToRoot();
		Menu PresentMenu(MenuType type);
	}
}
