// Replaces the Nolics object mapper, which can't be had: the design-time toolbox entries of the
// queries. Nothing runs them.
using System;

namespace Nolics.ORMapper.Base.Designer
{
	/// <summary>A toolbox entry that stands for a query class.</summary>
	public abstract class Query
	{
		public abstract Type ActualType();
	}

	/// <summary>The toolbox item type named by the entries.</summary>
	public class QueryToolBoxItem
	{
	}
}
