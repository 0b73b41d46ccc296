/*
 * Declares an empty class nesting an empty Base class, both with only empty constructors.
 */
namespace Provider
{
    public class Bussiness
    {
        public Bussiness()
        {
        }

        public class Base
        {
            public Base()
            {

            }
        }

    }
}
