/*
 * Orders compartment names with "Parent" first and the rest by invariant-culture comparison, so
 * B1, Parent, A1 sorts to Parent, A1, B1. A null argument throws.
 */
using System;
using System.Collections.Generic;

namespace Com.Norritor.Cake.CakeApp.Utilities;

public class ParentThenAlphabeticallyComparer : IComparer<string>
{
	public int Compare(string? x, string? y)
	{
		_ = x ?? throw new ArgumentNullException(nameof(x));
		_ = y ?? throw new ArgumentNullException(nameof(y));

		if (x.Equals(y, StringComparison.InvariantCulture))
		{
			return 0;
		}
		
		if (x.Equals("Parent", StringComparison.InvariantCulture))
		{
			return -1;
		}
		
		if (y.Equals("Parent", StringComparison.InvariantCulture))
		{
			return 1;
		}

		return string.Compare(x, y, StringComparison.InvariantCulture);
	}
}
