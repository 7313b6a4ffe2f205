using System;
using System.Collections.Generic;
using System.Drawing;
using GalraLio.Karvonite.Modeling.Diagrams.BasicShapes;

namespace GalraLio.Karvonite.Modeling.Diagrams
{
	/// <summary>
	/// Finds orthogonal routes for links around the node shapes of a diagram. A route runs on
	/// lanes: the lines through its two end points and through their grid aligned middle, and the
	/// lines one grid step outside each shape near the way. No segment touches a shape, except
	/// that a route touches its source and its target at its end points only, so it always leaves
	/// and enters a box outward from the side the end point is on. Fewer bends win over length (a
	/// bend costs as much as three grid steps of line); among equal routes the one whose bends are
	/// nearest the middle between the end points wins, then the one whose inner runs have the
	/// preferred orientation.
	/// </summary>
	internal sealed class PathFinder
	{
		private const int bendSteps = 3;

		private enum Orientation
		{
			None,
			Horizontal,
			Vertical
		}

		private Diagram diagram;
		private int gridSize;
		// The node shapes and their bounds, gathered by the first search after Reset and kept
		// until the next one, so all links of a drawing pass see the same obstacles.
		private NodeShape[] nodes;
		private Rectangle[] obstacles;

		internal PathFinder(Diagram diagram, int gridSize)
		{
			if (diagram == null)
			{
				throw new ArgumentNullException("diagram");
			}
			if (gridSize <= 0)
			{
				throw new ArgumentOutOfRangeException("gridSize");
			}
			this.diagram = diagram;
			this.gridSize = gridSize;
			// Updated follows every batch that moved, resized, added or removed shapes, so
			// searches outside a drawing pass never use bounds from before the change.
			diagram.Updated += delegate
			{
				Reset();
			};
		}

		/// <summary>
		/// Finds a route from start, on the link's source, to end, on its target, or returns null
		/// when the shapes leave no way.
		/// </summary>
		internal Point[] FindPath(LinkShape link, Point start, Point end)
		{
			return FindPath(link, start, end, Orientation.None);
		}

		/// <summary>
		/// As the other overload; where two routes cost the same, horizontal prefers the one whose
		/// inner runs are horizontal (down, across, down) and !horizontal the one whose inner runs
		/// are vertical (across, down, across).
		/// </summary>
		internal Point[] FindPath(LinkShape link, Point start, Point end, bool horizontal)
		{
			return FindPath(link, start, end, horizontal ? Orientation.Horizontal : Orientation.Vertical);
		}

		/// <summary>
		/// Drops the gathered shape bounds; the next search gathers them again.
		/// </summary>
		internal void Reset()
		{
			nodes = null;
			obstacles = null;
		}

		private Point[] FindPath(LinkShape link, Point start, Point end, Orientation preferred)
		{
			if (link == null)
			{
				throw new ArgumentNullException("link");
			}
			if (start == end)
			{
				return new Point[] { start, end };
			}
			if (nodes == null)
			{
				nodes = diagram.GetNodeShapes();
				obstacles = new Rectangle[nodes.Length];
				for (int i = 0; i < nodes.Length; i++)
				{
					obstacles[i] = nodes[i].Bounds;
				}
			}
			Search search = new Search(this, link, start, end, preferred);
			return search.Run();
		}

		private static bool Touches(Rectangle a, Rectangle b)
		{
			return a.Left <= b.Right && b.Left <= a.Right && a.Top <= b.Bottom && b.Top <= a.Bottom;
		}

		/// <summary>
		/// One search: the lanes, which of their crossings and of the segments between them are
		/// free, and a cheapest-first walk over them.
		/// </summary>
		private sealed class Search
		{
			private static readonly int[] stepX = { 1, 0, -1, 0 };
			private static readonly int[] stepY = { 0, 1, 0, -1 };

			private int columns;
			private Point end;
			private bool[] freeDown;
			private bool[] freePoint;
			private bool[] freeRight;
			private Point middle;
			private List<int> near = new List<int>();
			private PathFinder owner;
			private Orientation preferred;
			private int rows;
			private NodeShape sourceNode;
			private Point start;
			private NodeShape targetNode;
			private int[] x;
			private int[] y;

			internal Search(PathFinder owner, LinkShape link, Point start, Point end, Orientation preferred)
			{
				this.owner = owner;
				this.sourceNode = link.SourceNode;
				this.targetNode = link.TargetNode;
				this.start = start;
				this.end = end;
				this.preferred = preferred;
				this.middle = new Point(Diagram.GetAlignedCoordinate((start.X + end.X) / 2), Diagram.GetAlignedCoordinate((start.Y + end.Y) / 2));
			}

			internal Point[] Run()
			{
				GatherNearShapes();
				BuildLanes();
				BuildFreeMap();
				return Walk();
			}

			/// <summary>
			/// Starts from the box around the end points and takes in every shape touching it,
			/// growing the box by that shape plus two grid steps, until no more shapes touch it. A
			/// route on the lanes of these shapes never meets one of the others.
			/// </summary>
			private void GatherNearShapes()
			{
				int gridSize = owner.gridSize;
				Rectangle area = Rectangle.FromLTRB(Math.Min(start.X, end.X), Math.Min(start.Y, end.Y), Math.Max(start.X, end.X), Math.Max(start.Y, end.Y));
				area.Inflate(gridSize, gridSize);
				Rectangle[] obstacles = owner.obstacles;
				bool[] taken = new bool[obstacles.Length];
				bool grown = true;
				while (grown)
				{
					grown = false;
					for (int i = 0; i < obstacles.Length; i++)
					{
						if (!taken[i] && Touches(obstacles[i], area))
						{
							taken[i] = true;
							near.Add(i);
							Rectangle bounds = obstacles[i];
							bounds.Inflate(gridSize * 2, gridSize * 2);
							area = Rectangle.Union(area, bounds);
							grown = true;
						}
					}
				}
			}

			/// <summary>
			/// Lanes left of zero are dropped, as the diagram would shift every shape to bring such
			/// a point back into view.
			/// </summary>
			private void BuildLanes()
			{
				int gridSize = owner.gridSize;
				List<int> xs = new List<int>();
				List<int> ys = new List<int>();
				xs.Add(start.X);
				xs.Add(end.X);
				xs.Add(middle.X);
				ys.Add(start.Y);
				ys.Add(end.Y);
				ys.Add(middle.Y);
				foreach (int i in near)
				{
					Rectangle bounds = owner.obstacles[i];
					xs.Add(bounds.Left - gridSize);
					xs.Add(bounds.Right + gridSize);
					ys.Add(bounds.Top - gridSize);
					ys.Add(bounds.Bottom + gridSize);
				}
				x = ToLanes(xs);
				y = ToLanes(ys);
				columns = x.Length;
				rows = y.Length;
			}

			private static int[] ToLanes(List<int> values)
			{
				List<int> lanes = new List<int>();
				values.Sort();
				foreach (int value in values)
				{
					if (value >= 0 && (lanes.Count == 0 || lanes[lanes.Count - 1] != value))
					{
						lanes.Add(value);
					}
				}
				return lanes.ToArray();
			}

			private void BuildFreeMap()
			{
				freePoint = new bool[columns * rows];
				freeRight = new bool[columns * rows];
				freeDown = new bool[columns * rows];
				for (int j = 0; j < rows; j++)
				{
					for (int i = 0; i < columns; i++)
					{
						int index = j * columns + i;
						Point point = new Point(x[i], y[j]);
						freePoint[index] = IsFree(point, point);
						if (i + 1 < columns)
						{
							freeRight[index] = IsFree(point, new Point(x[i + 1], y[j]));
						}
						if (j + 1 < rows)
						{
							freeDown[index] = IsFree(point, new Point(x[i], y[j + 1]));
						}
					}
				}
			}

			/// <summary>
			/// Whether the segment from a to b, which runs right or down (or is one point), keeps
			/// off every near shape. Touching the source at the start point or the target at the
			/// end point is allowed; any other contact, even with a corner, is not.
			/// </summary>
			private bool IsFree(Point a, Point b)
			{
				foreach (int i in near)
				{
					Rectangle bounds = owner.obstacles[i];
					int left = Math.Max(a.X, bounds.Left);
					int right = Math.Min(b.X, bounds.Right);
					int top = Math.Max(a.Y, bounds.Top);
					int bottom = Math.Min(b.Y, bounds.Bottom);
					if (left > right || top > bottom)
					{
						continue;
					}
					if (left == right && top == bottom)
					{
						Point contact = new Point(left, top);
						NodeShape node = owner.nodes[i];
						if ((contact == start && node == sourceNode) || (contact == end && node == targetNode))
						{
							continue;
						}
					}
					return false;
				}
				return true;
			}

			/// <summary>
			/// Returns the index of the neighbouring crossing in the direction, or -1 when the way
			/// there is not free.
			/// </summary>
			private int Step(int index, int direction)
			{
				int i = index % columns;
				int j = index / columns;
				int ni = i + stepX[direction];
				int nj = j + stepY[direction];
				if (ni < 0 || nj < 0 || ni >= columns || nj >= rows)
				{
					return -1;
				}
				int next = nj * columns + ni;
				bool free;
				switch (direction)
				{
					case 0:
						free = freeRight[index];
						break;
					case 1:
						free = freeDown[index];
						break;
					case 2:
						free = freeRight[next];
						break;
					default:
						free = freeDown[next];
						break;
				}
				if (!free || !freePoint[next])
				{
					return -1;
				}
				return next;
			}

			/// <summary>
			/// A cheapest-first walk whose states are a crossing, the direction it was entered in
			/// and whether the route has bent yet. The cost keeps length plus bends in its high
			/// bits, the distance of the bends from the middle below them and the count of inner
			/// runs against the preferred orientation in the lowest bits.
			/// </summary>
			private Point[] Walk()
			{
				int startIndex = IndexOf(start);
				int endIndex = IndexOf(end);
				if (startIndex < 0 || endIndex < 0 || !freePoint[startIndex] || !freePoint[endIndex])
				{
					return null;
				}
				int bendCost = bendSteps * owner.gridSize;
				int stateCount = columns * rows * 8;
				long[] best = new long[stateCount];
				int[] previous = new int[stateCount];
				for (int s = 0; s < stateCount; s++)
				{
					best[s] = long.MaxValue;
				}
				Heap heap = new Heap();
				for (int direction = 0; direction < 4; direction++)
				{
					int next = Step(startIndex, direction);
					if (next >= 0)
					{
						int state = (next * 4 + direction) * 2;
						long cost = (long)Distance(startIndex, next) << 32;
						if (cost < best[state])
						{
							best[state] = cost;
							previous[state] = -1;
							heap.Push(cost, state);
						}
					}
				}
				while (heap.Count > 0)
				{
					long cost;
					int state = heap.Pop(out cost);
					if (cost > best[state])
					{
						continue;
					}
					int index = state / 8;
					int direction = (state / 2) % 4;
					int bent = state % 2;
					if (index == endIndex)
					{
						return GetRoute(state, previous);
					}
					for (int newDirection = 0; newDirection < 4; newDirection++)
					{
						if (newDirection == (direction + 2) % 4)
						{
							continue;
						}
						int next = Step(index, newDirection);
						if (next < 0)
						{
							continue;
						}
						long primary = Distance(index, next);
						long secondary = 0;
						long tertiary = 0;
						int newBent = bent;
						if (newDirection != direction)
						{
							primary += bendCost;
							secondary = Math.Abs(x[index % columns] - middle.X) + Math.Abs(y[index / columns] - middle.Y);
							// The run just ended is an inner run when it began with a bend.
							if (bent == 1 && preferred != Orientation.None && (direction % 2 == 0) != (preferred == Orientation.Horizontal))
							{
								tertiary = 1;
							}
							newBent = 1;
						}
						long newCost = cost + (primary << 32) + (secondary << 4) + tertiary;
						int newState = (next * 4 + newDirection) * 2 + newBent;
						if (newCost < best[newState])
						{
							best[newState] = newCost;
							previous[newState] = state;
							heap.Push(newCost, newState);
						}
					}
				}
				return null;
			}

			private int Distance(int a, int b)
			{
				return Math.Abs(x[a % columns] - x[b % columns]) + Math.Abs(y[a / columns] - y[b / columns]);
			}

			private Point[] GetRoute(int state, int[] previous)
			{
				List<Point> points = new List<Point>();
				while (state >= 0)
				{
					int index = state / 8;
					points.Add(new Point(x[index % columns], y[index / columns]));
					state = previous[state];
				}
				points.Add(start);
				points.Reverse();
				return ShapeMath.RemoveObsoletePoints(points.ToArray());
			}

			private int IndexOf(Point point)
			{
				int i = Array.BinarySearch(x, point.X);
				int j = Array.BinarySearch(y, point.Y);
				if (i < 0 || j < 0)
				{
					return -1;
				}
				return j * columns + i;
			}
		}

		/// <summary>
		/// A binary min-heap of states by cost.
		/// </summary>
		private sealed class Heap
		{
			private List<long> costs = new List<long>();
			private List<int> states = new List<int>();

			internal int Count
			{
				get { return costs.Count; }
			}

			internal int Pop(out long cost)
			{
				cost = costs[0];
				int state = states[0];
				int last = costs.Count - 1;
				costs[0] = costs[last];
				states[0] = states[last];
				costs.RemoveAt(last);
				states.RemoveAt(last);
				int i = 0;
				while (true)
				{
					int child = i * 2 + 1;
					if (child >= costs.Count)
					{
						break;
					}
					if (child + 1 < costs.Count && costs[child + 1] < costs[child])
					{
						child++;
					}
					if (costs[i] <= costs[child])
					{
						break;
					}
					Swap(i, child);
					i = child;
				}
				return state;
			}

			internal void Push(long cost, int state)
			{
				costs.Add(cost);
				states.Add(state);
				int i = costs.Count - 1;
				while (i > 0)
				{
					int parent = (i - 1) / 2;
					if (costs[parent] <= costs[i])
					{
						break;
					}
					Swap(i, parent);
					i = parent;
				}
			}

			private void Swap(int a, int b)
			{
				long cost = costs[a];
				costs[a] = costs[b];
				costs[b] = cost;
				int state = states[a];
				states[a] = states[b];
				states[b] = state;
			}
		}
	}
}
