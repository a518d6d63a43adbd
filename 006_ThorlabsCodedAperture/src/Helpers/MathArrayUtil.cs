/*
 * Generic array helpers that turn jagged arrays, or arrays of another element type, into
 * rectangular arrays, and shift a one-dimensional array in place.
 */
using System;

namespace Thorlabs.CodedAperture.Helpers
{
    public static class MathArrayUtil
    {
        public static T[,] FromJaggedArray<T>(T[][] jaggedArray)
        {
            // The column count comes from row 0, so longer rows are truncated and a shorter row
            // throws IndexOutOfRangeException.
            T[,] result = new T[jaggedArray.GetLength(0), jaggedArray[0].GetLength(0)];
            for (var row = 0; row < result.GetLength(0); row++)
                for (var col = 0; col < result.GetLength(1); col++) result[row, col] = jaggedArray[row][col];
            return result;
        }

        public static T[,] From2D<T, K>(K[,] inArray, Converter<K, T> convert)
            where T : struct
            where K : struct
        {
            T[,] result = new T[inArray.GetLength(0), inArray.GetLength(1)];
            for (var row = 0; row < inArray.GetLength(0); row++)
                for (var col = 0; col < inArray.GetLength(1); col++) result[row, col] = convert(inArray[row, col]);
            return result;
        }

        public static void ShiftArray<T>(T[] buffer, int shiftCount)
        {
            if (shiftCount == 0) return;
            var length = buffer.GetLength(0);

            // Vacated slots keep their old values: shifting [1,2,3,4] by -1 gives [2,3,4,4], and
            // by 1 gives [1,1,2,3].
            if (shiftCount < 0) //Up
                Array.Copy(buffer, -shiftCount, buffer, 0, length + shiftCount);
            else //Down
                Array.Copy(buffer, 0, buffer, shiftCount, length - shiftCount);
        }
    }
}
