using System;
using System.Collections;

namespace PtxUtils
{
	/// <summary>
	/// Represents a undirected graph of nodes
	/// </summary>
	public class Graph
	{
		/// <summary>
		/// A node's Id is its index here. Nodes are never removed; Kill only marks them.
		/// </summary>
		readonly ArrayList nodes;
		readonly Hashtable edges;
		readonly Hashtable itemToNode;

		/// <summary>
		/// Creates an empty graph
		/// </summary>
		public Graph()
		{
			nodes = new ArrayList();
			edges = new Hashtable();
			itemToNode = new Hashtable();
		}

		/// <summary>
		/// Creates an empty graph sized for the initial capacity
		/// </summary>
		/// <param name="capacity"></param>
		public Graph(int capacity)
		{
			nodes = new ArrayList(capacity);
			edges = new Hashtable(capacity);
			itemToNode = new Hashtable(capacity);
		}

		/// <summary>
		/// The number of nodes in the graph
		/// </summary>
		public int NodeCount => nodes.Count;

		/// <summary>
		/// Looks up the node corresponding to an item
		/// </summary>
		/// <remarks>
		/// Makes a call to GetHashCode and Equals on item
		/// </remarks>
		public Node LookupNode(object item)
		{
			return (Node)itemToNode[item];
		}

		/// <summary>
		/// Looks up the node corresponding to the id
		/// </summary>
		/// <param name="id">The Id of the node to lookup</param>
		/// <returns>the node corresponding to the id</returns>
		public Node this[int id] => (Node)nodes[id];

		/// <summary>
		/// Looks up the node of an item in the graph
		/// </summary>
		/// <param name="item">The item of the node to lookup</param>
		/// <remarks>
		/// If there is not a node corresponding to the item, a new node is created.
		/// </remarks>
		/// <returns>The node of the item</returns>
		public Node this[object item]
		{
			get
			{
				var n = (Node)itemToNode[item];
				// Hashtable yields null for a missing item. Items are keys, so their hash code and
				// Equals must not change, and a null item throws.
				if (n == null)
				{
					n = new Node(nodes.Count, item);
					nodes.Add(n);
					itemToNode[item] = n;
				}
				return n;
			}
		}

		/// <summary>
		/// Adds an edge between the two nodes
		/// </summary>
		public void AddEdge(int id1, int id2)
		{
			// Ordering the ids makes (a, b) and (b, a) one key, so a repeated edge is ignored. A
			// self-edge lists the node twice and counts 2 while it is alive.
			int low = id1 > id2 ? id2 : id1;
			int high = id1 > id2 ? id1 : id2;
			var key = new Edge(low, high);
			if (edges.Contains(key))
				return;
			edges.Add(key, key);
			// low and high are ints, so this is the id indexer, and both nodes must already exist.
			var node1 = this[low];
			var node2 = this[high];
			// Create lists only when needed.
			if (node1.edges == null)
				node1.edges = new ArrayList(3);
			node1.edges.Add(node2);
			// Only live neighbours count, so an edge to a killed node adds nothing.
			node1.liveEdgeCount += node2.Alive ? 1 : 0;
			if (node2.edges == null)
				node2.edges = new ArrayList(3);
			node2.edges.Add(node1);
			node2.liveEdgeCount += node1.Alive ? 1 : 0;
		}

		/// <summary>
		/// Add an edge between the two items.
		/// </summary>
		/// <remarks>This will create the nodes if they don't already exist</remarks>
		/// <param name="item1"></param>
		/// <param name="item2"></param>
		public void AddEdge(object item1, object item2)
		{
			// The object-typed items select the item indexer, which creates nodes as needed. An
			// int passed as object is an item, not an id.
			AddEdge(this[item1].Id, this[item2].Id);
		}

		/// <summary>
		/// Represents an node of the graph
		/// </summary>
		public sealed class Node
		{
			public readonly int Id;

			public readonly object Item;
			/// <summary>
			/// Null until the first edge. Edges then returns a fresh empty list, so adding to it
			/// attaches nothing.
			/// </summary>
			internal ArrayList edges;

			public int liveEdgeCount;

			internal Node(int id, object item)
			{
				Id = id;
				Item = item;
				Alive = true;
				liveEdgeCount = 0;
			}

			/// <summary>
			/// Gets the edges for the node
			/// </summary>
			public ArrayList Edges => edges ?? new ArrayList();

			/// <summary>
			/// Gets a value indicating whether this node is alive.
			/// </summary>
			public bool Alive { get; private set; }

			/// <summary>
			/// Gets the number of edges coming out of this node that are alive.
			/// </summary>
			public int LiveEdgeCount => liveEdgeCount;

			/// <summary>
			/// Marks the node as no longer alive
			/// </summary>
			public void Kill()
			{
				// Repeat calls do nothing. Each neighbour loses one live edge per listed edge.
				if (!Alive)
					return;
				// Adjust edged nodes to no longer include this node in their liveEdgeCount
				if (edges != null)
				{
					foreach (Node node in edges)
						node.liveEdgeCount--;
				}
				Alive = false;
			}
		}

		/// <summary>
		/// Represents an edge
		/// </summary>
		sealed class Edge
		{
			public readonly int A;
			public readonly int B;

			public Edge(int a, int b)
			{
				A = a;
				B = b;
			}

			public override bool Equals(object obj)
			{
				var rhs = obj as Edge;
				return rhs != null && rhs.A == A && rhs.B == B;
			}

			public override int GetHashCode()
			{
				unchecked
				{
					// A is shifted into the high bits, so (1, 2) hashes to 65538. Ids above 65535
					// overlap, which only adds collisions, since Equals compares both ids.
					return A << 16 | B;
				}
			}
		}
	}
}
