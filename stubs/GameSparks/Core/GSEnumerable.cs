// Stand-in for the GameSparks SDK's GSEnumerable: a list of data objects seen as typed entries.
using System;
using System.Collections;
using System.Collections.Generic;

namespace GameSparks.Core
{
	public class GSEnumerable<T> : IEnumerable<T>
	{
		readonly IList<GSData> mData;
		readonly Func<GSData, T> mBuilder;

		/// <summary>A missing list (null) enumerates as empty.</summary>
		public GSEnumerable(IList<GSData> data, Func<GSData, T> builder)
		{
			mData = data ?? new List<GSData>();
			mBuilder = builder;
		}

		public IEnumerator<T> GetEnumerator()
		{
			foreach (GSData data in mData)
				yield return mBuilder(data);
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
