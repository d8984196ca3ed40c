using System;
using UnityEngine;

namespace InputSystem
{
	/// <summary>
	/// <para> A class that's containing position values provides easy access for event system. </para>
	/// </summary>
	public class DragEventArgs : EventArgs
	{
		/// <summary>
		/// worldPosition is in world units; deltaPosition is in screen pixels, taken from the mouse
		/// or touch delta.
		/// </summary>
		public Vector2 worldPosition { get; private set; }
		public Vector2 deltaPosition { get; private set; }

		public DragEventArgs(Vector2 deltaPosition, Vector2 worldPosition)
		{
			this.deltaPosition = deltaPosition;
			this.worldPosition = worldPosition;
		}
	}
}
