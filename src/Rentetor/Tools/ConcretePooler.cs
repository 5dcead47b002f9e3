/*
 * Makes pooled elements with their parameterless constructor and honours the debug switch: while
 * pooling is disabled, every request builds a fresh, untracked element, and freed elements are
 * reset and dropped instead of stored.
 */
namespace Rentetor.Tools
{
    public class ConcretePooler<T> : Pooler<T> where T : IPoolable, new()
    {
        public ConcretePooler() : base(10)
        {
        }

        public ConcretePooler(int initialCount) : base(initialCount)
        {
            // Registered so PoolerCleaner can reach this pooler.
            PoolerDebugger.AllPoolers.Add(this);
        }

        ~ConcretePooler()
        {
            PoolerDebugger.AllPoolers.Remove(this);
        }


        protected override T InstantiateElement()
        {
            return new T();
        }

        protected override T GetElement()
        {
            if (this.DebugIsDisabled())
            {
                return InstantiateElement();
            }
            return base.GetElement();
        }

        protected override void FreeElement(T poolable)
        {
            if (this.DebugIsDisabled())
            {
                return;
            }
            base.FreeElement(poolable);
        }
    }
}
