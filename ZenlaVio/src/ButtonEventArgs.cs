/*
 * Carries the id of the scanner button that was pressed.
 */
using System;

namespace ZenlaVio
{
    public class ButtonEventArgs : EventArgs
    {
        public int ButtonId { get; set; }
    }
}
