/*
 * Keeps a stack of menus linked through presentingMenu and presentedMenu, with activeMenu on top.
 * At Start every child Menu, inactive ones included, is registered by type and the root is
 * presented. PresentMenu links the new menu at once but runs the transition a frame later, while
 * Pop unlinks the top menu and switches back immediately without animating. ToggleMenus calls the
 * hooks in the order will-disappear, will-appear, then both did hooks.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

namespace MenuSystem
{
	public class MenuManager : MonoBehaviour, IMenuManager
	{
		[SerializeField] private Menu _rootMenu;
		private Dictionary<MenuType, Menu> _menus = new Dictionary<MenuType, Menu>();

		public Menu rootMenu { get { return _rootMenu; } private set { _rootMenu = value; } }
		public Menu activeMenu { get; private set; }
		public bool isPresenting { get; private set; }

		#region IMenuManager

		public void Pop() 
		{
			if (activeMenu.presentingMenu == null)
				return;

			Menu previousMenu = activeMenu.presentingMenu;
			previousMenu.presentedMenu = null;
			activeMenu.presentingMenu = null;
			Menu menuKill = activeMenu;
			activeMenu = previousMenu;
			ToggleMenus(menuKill, previousMenu, true, null);
		}
		
		public void PopToRoot() { }
		
		public Menu PresentMenu(MenuType type) 
		{
			// check if requested menu exists and is not a duplicate
			Menu requestedMenu;
			// A missing type leaves requestedMenu null, so an unknown type and the menu already on
			// top both return null with no change.
			_menus.TryGetValue(type, out requestedMenu);
			Menu presentingMenu = activeMenu;
			if (requestedMenu == null || requestedMenu == activeMenu)
				return null;

			if (presentingMenu != null)
			{
				// Linking before the transition matters, because OnMenuWillDisappear reads
				// presentedMenu.isOverlay to decide whether to hide the old menu.
				presentingMenu.presentedMenu = requestedMenu;
			}
			requestedMenu.presentingMenu = activeMenu;
			activeMenu = requestedMenu;
			
			// Stays true until the new menu's Present callback fires, and blocks the back button
			// meanwhile.
			isPresenting = true;
			StartCoroutine(this.PerformAfterFrame(1, () => 
			{
				ToggleMenus(presentingMenu, requestedMenu, false, () => 
				{
					isPresenting = false;
				});
			}));

			return requestedMenu;
		}

		#endregion

		#region HandleBackButton

		public bool HandleBackButton()
		{
			if (isPresenting)
				return false;

			return activeMenu.HandleBackButton();
		}

		#endregion

		#region Private

		private void InitMenus()
		{
			IList<Menu> allMenus = GetAllMenus();
			foreach (Menu menu in allMenus)
			{
				menu.Init(this);
				// Dictionary.Add throws if two menus share a type.
				_menus.Add(menu.type, menu);
			}
		}

		private void Start()
		{
			InitMenus();
			// activeMenu is still null here, so the root is presented with no menu to hide.
			PresentMenu(rootMenu.type);
		}
		
		private IList<Menu> GetAllMenus()
		{
			return GetComponentsInChildren<Menu>(true);
		}

		private void ToggleMenus(Menu presentingMenu, Menu requestedMenu, bool isPop, System.Action completion)
		{
			// before
			if (presentingMenu != null)
			{
				presentingMenu.OnMenuWillDisappear();
			}

			requestedMenu.OnMenuWillAppear();
			System.Action presentAction = () => 
			{
				// after
				if (presentingMenu != null)
				{
					presentingMenu.OnMenuDidDisappear();
				}
				requestedMenu.OnMenuDidAppear();
			};

			// animation
			if (isPop)
			{
				presentAction();
			}
			else
			{
				requestedMenu.Present(() => 
				{
					presentAction();
					if (completion != null)
					{
						completion();
					}
				});
			}
		}

		private IEnumerator PerformAfterFrame(int count, System.Action work)
		{
			for(int i = 0; i < count; i++)
			{
				yield return null;
			}
			work();
		}
		#endregion
	}
}
