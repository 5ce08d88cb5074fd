/*
 * Gives an item the string key NamedList looks it up by.
 */
using System;

namespace MinoTia.Plugins.Util
{
    public interface INamedItem
    {
        string Index {get;}
    }
}
