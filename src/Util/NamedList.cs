/*
 * List whose items can also be reached by their Index string through a linear scan. Reading
 * returns the first match, or default(T), which is null for classes, when none matches; writing
 * replaces the first match or appends the value.
 */
#region usings

using System;
using System.Collections.Generic;

#endregion

namespace MinoTia.Plugins.Util
{
    public class NamedList<T> : List<T> where T : INamedItem
    {
       /// <summary>
       /// An indexer for string keys, beside the base one; integer access still reaches List&lt;T&gt;.
       /// </summary>
       public T this[string index]
        {
            get
            {
                foreach (T item in this)
                {
                    // String equality is ordinal and case-sensitive, so keys differing only in
                    // case don't match.
                    if (item.Index == index)
                        return item;
                }
                return default(T);

            }
            set
            {
                for (int i = 0; i < Count; i++)
                {
                    if (this[i].Index == index)
                    {
                        this[i] = value;
                        return;
                    }
                }
                Add(value);
            }
        }
    }
}
