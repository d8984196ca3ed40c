using System;
using UnityEngine;

namespace GridSystem
{
	public class GridElement : MonoBehaviour
	{
		public event EventHandler OnElementRemoved;
		public event EventHandler OnElementPlaced;

		private GridBlock _gridBlock;

		public GridBlock gridBlock 
		{ 
			get
			{
				return _gridBlock;
			}

			// The setter is internal so that only GridBlock changes it, and events fire only on an
			// actual change.
			internal set
			{
				if (_gridBlock != value)
				{
					// Placed fires before the field is set, so handlers still read the old null
					// block; Removed fires after it is cleared.
					if (_gridBlock == null && value != null && OnElementPlaced != null)
					{
						OnElementPlaced(this, EventArgs.Empty);
					}

					this._gridBlock = value;

					if (_gridBlock == null && OnElementRemoved != null)
					{
						OnElementRemoved(this, EventArgs.Empty);
					}
				}
			}
		}
	}
}
