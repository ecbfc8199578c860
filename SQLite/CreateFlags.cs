/*
 * Bit flags for table creation that can be combined with OR, for example AutoIncPK | ImplicitPK =
 * 5.
 */
using System;

namespace SQLite
{
    [Flags]
    public enum CreateFlags
    {
        None = 0,
        ImplicitPK = 1,
        ImplicitIndex = 2,
        /// <summary>
        /// This equals ImplicitPK | ImplicitIndex, since 1 | 2 = 3.
        /// </summary>
        AllImplicit = 3,
        AutoIncPK = 4
    }
}
