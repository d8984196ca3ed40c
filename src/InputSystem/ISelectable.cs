using System;

namespace InputSystem
{
	/// <summary>
	/// Something the InputManager can select, drag and release; Piece listens to these events.
	/// </summary>
	public interface ISelectable
	{
		event EventHandler OnSelect;
		event EventHandler OnDeselect;
		event EventHandler<DragEventArgs> OnDrag;
	}
}
