using System;
using UnityEngine;

namespace InputSystem
{
	[RequireComponent(typeof(Collider2D))]
	public class Selectable : MonoBehaviour, ISelectable
	{
		public event EventHandler OnSelect;
		public event EventHandler OnDeselect;
		public event EventHandler<DragEventArgs> OnDrag;

		public bool isEnabled{ get; set; }

		public bool isSelected
		{
			get
			{
				// Selection is held as the owning finger id; null means unselected, and finger 0
				// is a valid selection.
				return fingerID != null;
			}
		}

		internal int? fingerID { get; private set; }	// nullable integer

		private void Awake()
		{
			isEnabled = true;
		}

		/// <summary>
		/// Repeated Select calls keep the first finger and raise no second OnSelect.
		/// </summary>
		internal void Select(int fingerID)
		{
			if(isSelected){	// Check if the current selectable object is alredy selected & skip the function if it'selected.
				return;
			}

			this.fingerID = fingerID;
			if (OnSelect != null)
			{
				OnSelect(this, EventArgs.Empty);
			}
		}

		internal void Deselect()
		{
			if(!isSelected){
				return;
			}

			fingerID = null;
			if (OnDeselect != null)
			{
				OnDeselect(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Drag is ignored unless selected, so a stray event after Deselect is dropped.
		/// </summary>
		internal void Drag(Vector2 worldPosition, Vector2 deltaPosition)
		{
			if(!isSelected){ // To prevent drag without selecting obj first
				return;
			}

			if (OnDrag != null)
			{
				OnDrag(this, new DragEventArgs(deltaPosition, worldPosition));
			}
		}
	}
}
