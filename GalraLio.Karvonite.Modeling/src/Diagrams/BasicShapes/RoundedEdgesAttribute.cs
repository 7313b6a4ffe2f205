/*
 * Marks a shape class with one flag saying whether it has rounded edges; subclasses inherit the
 * mark and only one is allowed.
 */
using System;

namespace GalraLio.Karvonite.Modeling.Diagrams.BasicShapes
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public sealed class RoundedEdgesAttribute : Attribute
	{
		private bool roundedEdges;

		public RoundedEdgesAttribute(bool roundedEdges)
		{
			this.roundedEdges = roundedEdges;
		}

		public bool RoundedEdges
		{
			get { return roundedEdges; }
		}
	}
}
