/*
 * Hands out increasing uint IDs under a lock, so tasks sharing one counter each get a distinct
 * value one above the last.
 */
namespace BookMarkConvertor
{
    public class IDCounter
    {
        private volatile uint count;
        private readonly object syncRoot = new object();

        public IDCounter() : this(1)
        {
        }

        public IDCounter(uint initValue)
        {
            this.count = initValue;
        }

        public uint SelfIncrease()
        {
            lock (syncRoot)
            {
                this.count += 1;
                return this.count;
            }
        }
    }
}
