using UnityEngine;

namespace GridSystem
{
	public class GridBlock : MonoBehaviour
	{

		// The state of grid block is it full or empty, that's what it means
		private enum BlockState{ EMPTY, FULL}

		public Grid grid { get; private set; }
		public IntVector2 gridPosition { get; private set; }
		public GridElement element { get; private set; }

		// Grid block current mode
		private BlockState CurrentBlockState;

		/// <summary>
		/// Use to block the grid position.
		/// </summary>
		public bool isDisabled;

		public void Init (IntVector2 gridPosition, float cubesize, float spacing, Grid grid)
		{
			this.grid = grid;
			this.gridPosition = gridPosition;

			BoxCollider2D collider = gameObject.AddComponent<BoxCollider2D>();
			collider.size = new Vector2( cubesize * (1+spacing/2.51f), cubesize * (1+spacing/2.51f));

			#if !UNITY_EDITOR
			StaticBatchingUtility.Combine(new GameObject[]{gameObject}, grid.gameObject);
			#endif
		}

		public bool AddElement (GridElement element)
		{
			if (!HasElement() && !isDisabled)
			{
				this.element = element;
				this.element.gridBlock = this;

				this.element.transform.SetParent(transform);
				this.element.transform.localPosition = Vector3.zero;

				CurrentBlockState = BlockState.FULL;
				return true;
			}

			return false;
		}

		public void RemoveElement ()
		{
			if (HasElement())
			{
				element.gridBlock = null;
				element = null;

				CurrentBlockState = BlockState.EMPTY;
			}
		}

		public void ChangeBlockStateToFull()
		{
			CurrentBlockState = BlockState.FULL;
		}

		public void ChangeBlockStateToEmpty()
		{
			CurrentBlockState = BlockState.EMPTY;
		}

		public bool HasElement ()
		{
			return CurrentBlockState.Equals(BlockState.FULL);
		}

		public void Destroy()
		{
			RemoveElement();

			Destroy(gameObject);
		}
	}
}
