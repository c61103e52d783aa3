/*
 * Copies data between unmanaged memory and managed values. The ConvertPointerToArray overloads
 * copy a range of int, char, double, byte or uint elements from a raw pointer into a new array.
 * ToIntPtr places a struct in newly allocated unmanaged memory, and FromIntPtr reads it back and
 * can free that memory.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace PointersHelper
{
    public static class Pointers
    {
        [MethodImpl(MethodImplOptions.NoInlining)] public static unsafe int[] ConvertPointerToArray(int* array, int startIndex, int count)
        {
            // count is an end index, not a length: startIndex 2 and count 5 give a 3-element array
            // holding array[2] to array[4]. Equal values give an empty array, and count below
            // startIndex makes the size negative, which throws.
            int[] array2 = new int[count - startIndex];
            for (int i = startIndex; i < count; i++)
                array2[i - startIndex] = array[i];
            return array2;
        }
        [MethodImpl(MethodImplOptions.NoInlining)] public static unsafe char[] ConvertPointerToArray(char* array, int startIndex, int count)
        {
            char[] array2 = new char[count - startIndex];
            for (int i = startIndex; i < count; i++)
                array2[i - startIndex] = array[i];
            return array2;
        }
        [MethodImpl(MethodImplOptions.NoInlining)] public static unsafe double[] ConvertPointerToArray(double* array, int startIndex, int count)
        {
            double[] array2 = new double[count - startIndex];
            for (int i = startIndex; i < count; i++)
                array2[i - startIndex] = array[i];
            return array2;
        }
        [MethodImpl(MethodImplOptions.NoInlining)] public static unsafe byte[] ConvertPointerToArray(byte* array, int startIndex, int count)
        {
            byte[] array2 = new byte[count - startIndex];
            for (int i = startIndex; i < count; i++)
                array2[i - startIndex] = array[i];
            return array2;
        }
        [MethodImpl(MethodImplOptions.NoInlining)] public static unsafe uint[] ConvertPointerToArray(uint* array, int startIndex, int count)
        {
            uint[] result = new uint[count - startIndex];
            for (int i = startIndex; i < count; i++)
                result[i - startIndex] = array[i];
            return result;
        }
        [MethodImpl(MethodImplOptions.NoInlining)] public static unsafe IntPtr ToIntPtr<T>(T value) where T : struct
        {
            // The caller owns this block until it goes to FromIntPtr with destruct set to true.
            IntPtr intPtr = Marshal.AllocHGlobal(Marshal.SizeOf(value));
            Marshal.StructureToPtr(value, intPtr, false);
            return intPtr;
        }
        [MethodImpl(MethodImplOptions.NoInlining)] public static T FromIntPtr<T>(IntPtr pointer, bool destruct) where T : struct
        {
            T result=(T)Marshal.PtrToStructure(pointer, typeof(T));
            // Pass true only for memory from AllocHGlobal, such as ToIntPtr returns. The pointer
            // must not be used afterwards.
            if (destruct)
                Marshal.FreeHGlobal(pointer);
            return result;
        }
    }
}
