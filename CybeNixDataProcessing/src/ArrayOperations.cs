/*
 * Subtracts one numeric array from another, element by element, into a new array of the same
 * element type. The single static method first checks that both arrays have the same element type,
 * that the type is not Boolean, Char or String, that both have rank 1 and that their lengths are
 * equal. It then switches on the element type name to a typed loop. That loop unboxes each pair
 * with GetValue, subtracts them and stores the difference with SetValue, leaving both inputs
 * unchanged.
 */
using System;

namespace CybeNix.DataProcessing
{
   public class ArrayOperations
   {
      /// <summary>
      /// Both arguments are dereferenced at once, so neither may be null; the result comes back as
      /// Array and a caller casts it, e.g. to double[].
      /// </summary>
      public static Array ArraysElementByElementSubtraction(Array minuend, Array subtrahend)
      {
         // Element types must match exactly, so an int[] and a long[] are rejected even though
         // both are numeric.
         if (minuend.GetType().GetElementType() != subtrahend.GetType().GetElementType())
            throw new ArgumentException("Arrays must be of the same type.");

         // Boolean, Char and String are refused by the Name of the element type; any name not
         // listed here goes on to the rank and length checks.
         switch (minuend.GetType().GetElementType().Name)
         {
            case "Boolean":
               throw new ArgumentException("Arrays must be numeric.");
            case "Char":
            case "String":
               throw new ArgumentException("Arrays must be numeric.");
         }
         if (minuend.Rank != 1 || subtrahend.Rank != 1)
            throw new ArgumentException("Arrays must have rank 1.");
         if (minuend.LongLength != subtrahend.LongLength)
            throw new ArgumentException("Arrays must have same length.");

         String aType = minuend.GetType().GetElementType().Name;
         Type elementType = minuend.GetType().GetElementType();
         // The result gets the same element type and length and starts zero-filled; each case
         // below overwrites every element.
         Array result = Array.CreateInstance(elementType, minuend.LongLength);
         switch (aType)
         {
            case "SByte":
               for (long ctr = 0; ctr < result.LongLength; ctr++)
                  result.SetValue((sbyte)((sbyte)minuend.GetValue(ctr) - (sbyte)subtrahend.GetValue(ctr)), ctr);
               break;
            case "Byte":
               for (long ctr = 0; ctr < result.LongLength; ctr++)
                  result.SetValue((byte)((byte)minuend.GetValue(ctr) - (byte)subtrahend.GetValue(ctr)), ctr);
               break;
            case "Int16":
               for (long ctr = 0; ctr < result.LongLength; ctr++)
                  result.SetValue((Int16)((Int16)minuend.GetValue(ctr) - (Int16)subtrahend.GetValue(ctr)), ctr);
               break;
            case "UInt16":
               for (long ctr = 0; ctr < result.LongLength; ctr++)
                  result.SetValue((UInt16)((UInt16)minuend.GetValue(ctr) - (UInt16)subtrahend.GetValue(ctr)), ctr);
               break;
            case "Int32":
               for (long ctr = 0; ctr < result.LongLength; ctr++)
                  result.SetValue((Int32)minuend.GetValue(ctr) - (Int32)subtrahend.GetValue(ctr), ctr);
               break;
            case "UInt32":
               for (long ctr = 0; ctr < result.LongLength; ctr++)
                  result.SetValue((UInt32)minuend.GetValue(ctr) - (UInt32)subtrahend.GetValue(ctr), ctr);
               break;
            case "Int64":
               for (long ctr = 0; ctr < result.LongLength; ctr++)
                  result.SetValue((Int64)minuend.GetValue(ctr) - (Int64)subtrahend.GetValue(ctr), ctr);
               break;
            case "UInt64":
               for (long ctr = 0; ctr < result.LongLength; ctr++)
                  result.SetValue((UInt64)minuend.GetValue(ctr) - (UInt64)subtrahend.GetValue(ctr), ctr);
               break;
            case "Single":
               for (long ctr = 0; ctr < result.LongLength; ctr++)
                  result.SetValue((Single)minuend.GetValue(ctr) - (Single)subtrahend.GetValue(ctr), ctr);
               break;
            case "Double":
               for (long ctr = 0; ctr < result.LongLength; ctr++)
                  result.SetValue((Double)minuend.GetValue(ctr) - (Double)subtrahend.GetValue(ctr), ctr);
               break;
            case "Decimal":
               for (long ctr = 0; ctr < result.LongLength; ctr++)
                  result.SetValue((Decimal)minuend.GetValue(ctr) - (Decimal)subtrahend.GetValue(ctr), ctr);
               break;
         }
         return result;
      }
   }
}
