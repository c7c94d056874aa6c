// Small replacement for the Fumble library, which no registry serves: only what ModuleLoadPatch calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Fumble {
	public static class SequenceExtensions {
		// Replaces each run of items that satisfy match in order with what replace makes of it.
		public static IEnumerable<T> ReplaceMatchingSequence<T>(this IEnumerable<T> source, Predicate<T>[] match, Func<IEnumerable<T>, IEnumerable<T>> replace) {
			List<T> items = source.ToList();
			for(int i=0; i+match.Length <= items.Count; ++i) {
				if(Enumerable.Range(0, match.Length).All(k => match[k](items[i+k]))) {
					List<T> made = replace(items.GetRange(i, match.Length)).ToList();
					items.RemoveRange(i, match.Length);
					items.InsertRange(i, made);
					i += made.Count-1;
				}
			}
			return items;
		}
	}
}
