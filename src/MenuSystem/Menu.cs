/*
 * Base class for screens driven by a menu manager, which calls Init once and then the WillAppear,
 * Present and DidAppear hooks, or the WillDisappear and DidDisappear hooks; isAnimating is true
 * between each Will call and its Did call.
 */
using UnityEngine;

namespace MenuSystem
{
	public abstract class Menu : MonoBehaviour
	{
		[SerializeField] private MenuType _type;
		[SerializeField] private bool _isOverlay;

		#region Properties

		public MenuType type { get { return _type; } }
		public bool isOverlay { get { return _isOverlay; } }
		public bool isAnimating { get; private set; }
		public Menu presentingMenu { get; internal set; }
		public Menu presentedMenu { get; internal set; }
		protected IMenuManager _menuManager { get; private set; }

		#endregion

		#region IMenu

		internal virtual void Init(IMenuManager menuManager) { _menuManager = menuManager; }
		internal virtual void OnMenuWillAppear()
		{
			isAnimating = true;
			gameObject.SetActive(true);
		}

		internal virtual void OnMenuWillDisappear()
		{
			isAnimating = true;

			// When the menu shown above this one is an overlay, this one stays active so it
			// remains visible underneath.
			if (presentedMenu != null && presentedMenu.isOverlay)
			{
				return;
			}

			gameObject.SetActive(false);
		}

		internal abstract void Present(System.Action onComplete);
		internal virtual void OnMenuDidAppear()
		{
			isAnimating = false;
		}

		internal virtual void OnMenuDidDisappear()
		{
			isAnimating = false;
		}

		internal virtual bool HandleBackButton()
		{
			// Back is ignored mid-transition and on the root menu, which has nothing beneath it.
			if (isAnimating == false && _menuManager.rootMenu != this)
			{
				_menuManager.Pop();
				return true;
			}
			return false;
		}
		#endregion
	}
}
