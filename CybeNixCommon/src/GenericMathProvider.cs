/*
 * Gives arithmetic and ordering on values whose types are only known at run time, binding each
 * operator to the runtime types of its operands.
 */
namespace CybeNix.Common
{
    public static class GenericMathProvider
    {
        public static dynamic Add(dynamic leftValue, dynamic rightValue)
        {
            dynamic result = leftValue + rightValue;
            return result;
        }

        public static dynamic Subtract(dynamic leftValue, dynamic rightValue)
        {
            dynamic result = leftValue - rightValue;
            return result;
        }

        public static dynamic Multiply(dynamic leftValue, dynamic rightValue)
        {
            dynamic result = leftValue * rightValue;
            return result;
        }

        /// <summary>
        /// Binding follows the runtime types, so two ints divide as integers: 7 and 2 give 3.
        /// </summary>
        public static dynamic Divide(dynamic leftValue, dynamic rightValue)
        {
            dynamic result = leftValue / rightValue;
            return result;
        }

        /// <summary>
        /// Returns 1 or -1 from the two comparisons, and 0 whenever neither holds, including equal
        /// values or a NaN operand.
        /// </summary>
        public static int CompareTo(dynamic x, dynamic y)
        {
            bool isGreater = x > y;
            if (isGreater)
                return 1;
            bool isLess = x < y;
            if (isLess)
                return -1;
            else
                return 0;
        }
    }
}
