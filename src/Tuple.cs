/*
 * Immutable pair of two values of independent types. Both are set once through the constructor,
 * and the setters are private.
 */
namespace TheDefender2
{
    public class Tuple<A, B>
    {
        private A item1;
        private B item2;

        public A Item1
        {
            get
            {
                return item1;
            }
            private set
            {
                item1 = value;
            }
        }

        public B Item2
        {
            get
            {
                return item2;
            }
            private set
            {
                item2 = value;
            }
        }

        /// <summary>
        /// No checks are made, so for reference types either item may be null.
        /// </summary>
        public Tuple(A item1, B item2)
        {
            Item1 = item1;
            Item2 = item2;
        }
    }
}
