/*
 * Records which GridBlock holds this element (GridBlock.AddElement and RemoveElement set it),
 * raising OnElementPlaced when it goes from no block to a block and OnElementRemoved when it is
 * cleared.
 */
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

			internal set
			{
				if (_gridBlock != value)
				{
					// Both events fire after the field is set, so handlers read the new block.
					GridBlock previousBlock = _gridBlock;
					this._gridBlock = value;

					// A direct move from one block to another raises neither event.
					if (previousBlock == null && value != null && OnElementPlaced != null)
					{
						OnElementPlaced(this, EventArgs.Empty);
					}

					if (_gridBlock == null && OnElementRemoved != null)
					{
						OnElementRemoved(this, EventArgs.Empty);
					}
				}
			}
		}
	}
}
