/*
 * Numbers the three kinds of set-point value, number, boolean and string, starting at zero.
 */
using System;

namespace Scada.WebEngine.WebLogic
{
    public enum SetPointDataType
    {
        Number=0,
        Boolean = 1,
        String = 2,
    }
}
