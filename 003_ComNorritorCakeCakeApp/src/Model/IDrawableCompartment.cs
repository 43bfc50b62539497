namespace Com.Norritor.Cake.CakeApp.Model;

using System.Collections.Generic;

/// <summary>
/// What the topology image needs to draw a compartment.
/// </summary>
public interface IDrawableCompartment
{
	string Name { get; }

	string ExportedName { get; }

	bool HasSink { get; }

	IEnumerable<IDrawableCompartment> DrawableMetabolites { get; }

	IEnumerable<IDrawableCompartment> DrawableFlattenedTree { get; }
}
