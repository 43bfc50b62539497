/*
 * Names a group of data, pairing an editable display name with a color scheme and a per-instance
 * Guid.
 */
namespace Com.Norritor.Cake.CakeApp.Model;

using System;

public class DataGroup(string name, ColorScheme colorScheme)
{
	public ColorScheme ColorScheme { get; } = colorScheme;

	public Guid Id { get; } = Guid.NewGuid();

	public string DisplayName { get; set; } = name;

	public override string ToString() => this.DisplayName;
}
