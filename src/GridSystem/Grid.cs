using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace GridSystem
{
	/// <summary>
	/// Builds a gridSize by gridSize board of GridBlocks centred on the local origin and answers
	/// lookups by world position or grid index.
	/// </summary>
	public class Grid : MonoBehaviour
	{
		#region VARIABLES

		private const int MIN_MARGIN_BLOCK_SIZE = 7;	// Margin amount to put the pieces which are not on grid

		private IBoard board;

		private GridBlock[][] gridBlocks;

	// Grid positions
	private float leftmost;
		private float topmost;

		private float cubesize;
		private float spacing;

	#region TEST VARIABLES

	private int minLeft = int.MaxValue;
		private int minTop = int.MaxValue;

		private int maxRight = int.MinValue;
		private int maxBottom = int.MinValue;

		private float minMargin;

		#endregion

		// Grid Size
		public int gridSize { get; private set; }

		#endregion

		/// <summary>
		/// Init must run before any lookup; calculatePositions sets leftmost and topmost, which
		/// drawBase needs to place the cells.
		/// </summary>
		public void Init(int gridSize, IBoard parent)
		{
			board = parent;
			cubesize = parent.cubeSize;
			spacing = parent.spacing;

			this.gridSize = gridSize;
			gridBlocks = new GridBlock[gridSize][];

			for (int i = 0; i < gridSize; i++)
				gridBlocks[i] = new GridBlock[gridSize];

			calculatePositions();
			drawBase();
		}

		public GridBlock GetGridBlockAtPosition(Vector2 position)
		{
			Vector3 origin = new Vector3(position.x, position.y, -10);    // Z ekseninde -10 değer veriyoruz çünkü tüm tahtaları kamera da -10 z koordinatından izliyoruz.
			Vector3 direction = new Vector3(0, 0, 1); // Objenin uzaklığı ne olursa olsun ışın ızgarın üstünden geçmeli.
															  
			// RaycastAll is used because a hit may be a piece on top of the cell; the loop skips
			// hits without a GridBlock.
			var raycast = Physics2D.RaycastAll(origin, direction, 100); // rayın ızgarayla buluştuğu yeri buluyoruz.
			foreach (var hit in raycast)
			{
				var block = hit.transform.GetComponent<GridBlock>(); // Hit edilen objenin GridBlock componentini buluyoruz.
				if (block != null)
				{
					// Rejects a cell whose centre is 1.5 units or more from the point, so a point
					// between cells can return null.
					if ((block.transform.position - new Vector3(position.x, position.y)).magnitude < 1.5)
					{
						return block;
					}
				}
			}
			return null;
		}

		public GridBlock GetGridBlockAtGridPosition(IntVector2 gridPosition)
		{
			// The array is indexed row first, so y picks the row and x the column; out-of-range
			// input throws, so check IsOnGrid first.
			return gridBlocks[gridPosition.y][gridPosition.x];
		}

		public bool IsOnGrid(int x, int y)
		{
			return x >= 0 && y >= 0 && x < gridSize && y < gridSize;
		}

		/// <summary>
		/// Half-extent large enough for both the board and a 7-cell span, so off-grid pieces still
		/// fit.
		/// </summary>
		public float GetMaxMargin ()
		{
			return Mathf.Max(new float[]{
				Mathf.Abs(topmost),
				Mathf.Abs(leftmost),
				minMargin
			});
		}

		public float GetTopPosition()
		{
			return topmost;
		}

		public float GetLeftPosition()
		{
			return leftmost;
		}

		public GridBlock[][] GetGridBlocks()
		{
			return gridBlocks;
		}

		public IBoard GetBoard()
		{
			return board;
		}

		public void Destroy()
		{
			//Destroy gridblocks
			for(int i = 0 ; i < gridBlocks.Length ; i++){
				for(int j = 0 ; j < gridBlocks[i].Length ; j++){
					if(gridBlocks[i][j] != null){
						gridBlocks[i][j].Destroy();
					}
				}
			}
		}

		#region PRIVATE FUNCTIONS

		/// <summary>
		/// The bounds loop always yields minLeft = minTop = 0 and maxRight = maxBottom = gridSize -
		/// 1.
		/// </summary>
		private void calculatePositions()
		{
			// Bounds calculation
			for(int i = 0 ; i < gridSize ; i++){
				for(int j = 0 ; j < gridSize ; j++){
					if(j < minLeft){
						minLeft = j;
					}
					if(j > maxRight){
						maxRight = j;
					}
					if(i < minTop){
						minTop = i;
					}
					if(i > maxBottom){
						maxBottom = i;
					}
				}
			}

			int mergeWidth = maxRight - minLeft + 1;
			int mergeHeight = maxBottom - minTop + 1;

			// total board height = cubesize * N_CUBE + spacing * (N_CUBE - 1);
			float totalBoardHeight = mergeHeight * cubesize + (mergeHeight - 1) * spacing;

			// total board width = cubesize * N_CUBE + spacing * (N_CUBE - 1);
			float totalBoardWidth = mergeWidth * cubesize + (mergeWidth - 1) * spacing;

			// minMargin
			minMargin = (cubesize * MIN_MARGIN_BLOCK_SIZE + spacing * (MIN_MARGIN_BLOCK_SIZE - 1))/2;

			// left = -(count * size + (count - 1) * spacing) / 2
			leftmost = -totalBoardWidth/2;

			// top = (count * size + (count - 1) * spacing) / 2
			topmost = totalBoardHeight/2;
		}

		/// <summary>
		/// Cell centres step right by cubesize + spacing from left and down from top; half a cube
		/// is added so the result is a centre, not a corner.
		/// </summary>
		public static Vector3 GetPositionForGridIndex(int x, int y, float left, float top, float cubesize, float spacing)
		{
			return new Vector3(left + x * (cubesize + spacing) + cubesize/2, top - y * (cubesize + spacing) - cubesize/2, 0);
		}

		private void drawBase()
		{
			//instantiate tiled backgrounds as children
			for(int i = 0 ; i < gridSize ; i++){
				for(int j = 0 ; j < gridSize ; j++){

					// The cell loads the "GridBase" prefab from Resources, and each base is
					// parented to the grid so it moves with the board.
					GameObject spawnedBase = (GameObject)GameObject.Instantiate(Resources.Load("GridBase"), GetPositionForGridIndex(j - minLeft, i - minTop, leftmost, topmost, cubesize, spacing), Quaternion.identity);
					spawnedBase.transform.parent = gameObject.transform;

					GridBlock block = spawnedBase.AddComponent<GridBlock>();
					block.Init(new IntVector2(j, i), cubesize, spacing, this);
					gridBlocks[i][j] = block;
				}
			}
		}

		/// <summary>
		/// Picks count distinct random empty cells; with fewer empty cells than count, it returns
		/// them all (none when the grid is full).
		/// </summary>
		public List<IntVector2> GetEmptyPosition(int count = 1)
		{
			List<IntVector2> lst = new List<IntVector2>();
			List<IntVector2> result = new List<IntVector2>();

			for(int i = 0 ; i < gridBlocks.Length ; i++){
				for(int j = 0 ; j < gridBlocks[i].Length ; j++){
					if(gridBlocks[i][j] != null && !gridBlocks[i][j].HasElement()){
						lst.Add(new IntVector2(gridBlocks[i][j].gridPosition.x, gridBlocks[i][j].gridPosition.y));
					}
				}
			}

			for (int i = 0; i < count && result.Count < lst.Count; i++)
			{
				// Random pos
				IntVector2 pos = lst[UnityEngine.Random.Range(0, lst.Count)];

				if (!result.Contains(pos))
				{
					result.Add(pos);
				}
				else
				{
					// A duplicate pick is retried by undoing the increment.
					i--;
				}
			}

			return result;
		}

		#endregion

		private int getAverageX (List<GridBlock> blocks)
		{
			int sum = 0;

			foreach (var item in blocks)
			{
				sum += item.gridPosition.x;
			}

			return Mathf.RoundToInt((float)sum/(float)blocks.Count);
		}

		private int getAverageY (List<GridBlock> blocks)
		{
			int sum = 0;

			foreach (var item in blocks)
			{
				sum += item.gridPosition.y;
			}

			return Mathf.RoundToInt((float)sum/(float)blocks.Count);
		}

		/// <summary>
		/// Here row comes first and column second, the reverse of the x,y order in
		/// GetGridBlockAtGridPosition.
		/// </summary>
		public Vector3 GetGridWorldPosition(int row, int column)	// row and column is array element to be found world position
		{
			return gridBlocks[row][column].gameObject.transform.position;
		}

		/// <summary>
		/// Each string in arr is a row and each char a column; arr must cover the whole grid or
		/// this throws.
		/// </summary>
		public List<Rect> GetGridBlockWorldRects (string[] arr)	// Put the blocks whose array element is ' ' to the list
		{
			List<Rect> lst = new List<Rect>();

			for (int i = 0; i < gridBlocks.Length; i++)
			{
				if (i >= arr.Length) { // Out of range
					throw new Exception("Board highlight array height error!");
				}

				for (int j = 0; j < gridBlocks[i].Length; j++)
				{
					if (j >= arr[i].ToCharArray().Length) { // Out of range
						throw new Exception("Board highlight array width error!");
					}

					if (gridBlocks[i][j] != null)
					{
						if (arr[i].ToCharArray()[j] == ' ')
						{
							Vector3 wp = this.GetGridWorldPosition(i, j);
							Rect r = new Rect(wp.x, wp.y, cubesize, cubesize);

							lst.Add(r);
						}
					}
				}
			}

			return lst;
		}
	}
}
