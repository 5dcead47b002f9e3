/*
 * An updateable object that can invoke its update callback on demand.
 */
using System;

namespace Rentetor.Tools.GUI
{
    public interface ILockableUpdateable : IUpdateable, IUpdateable<Action>
    {
        void CallUpdateCallback();
    }
}
