/*
 * Event data holding a step number, which stays -1 when no step is given.
 */
using System;

namespace City
{
    public class StepEventArgs : EventArgs
    {
        public int Step = -1;
        public StepEventArgs(int step)
        {
            Step = step;
        }
        public StepEventArgs()
        {
            Step = -1;
        }
    }
}
