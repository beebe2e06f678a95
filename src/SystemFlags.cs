/*
 * Bit flags, so Writable can be combined with other values and tested with HasFlag, and Unset
 * means no flags.
 */
using System;

namespace Scada.WebEngine.WebLogic
{
    [Flags]
    public enum SystemFlags
    {
        Unset = 0,
        Writable = 1
    }
}
