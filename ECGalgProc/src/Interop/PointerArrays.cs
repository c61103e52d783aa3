/*
 * Copies native memory into managed arrays and moves structs between managed and unmanaged memory.
 * The copy helpers read elements offset through length-1 from a raw pointer. StructToUnmanaged
 * allocates global memory that the caller owns until it is freed, for example by
 * UnmanagedToStruct.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Interop
{
    internal static class PointerArrays
    {
        // Copy.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static unsafe int[] PointerToInt32Array(int* _in, int offset, int length)
        {
            // Here length is an end index, not a count: offset 2 and length 5 copy elements 2, 3
            // and 4 into a 3-element array; an offset above length gives a negative size and
            // throws.
            int[] arr = new int[length - offset];
            for (int i = offset; i < length; i++)
                arr[i - offset] = _in[i];
            return arr;
        }

        // Copy for char.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static unsafe char[] PointerToCharArray(char* _in, int offset, int length)
        {
            char[] arr = new char[length - offset];
            for (int i = offset; i < length; i++)
                arr[i - offset] = _in[i];
            return arr;
        }

        // Copy for double.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static unsafe double[] PointerToDoubleArray(double* _in, int offset, int length)
        {
            double[] arr = new double[length - offset];
            for (int i = offset; i < length; i++)
                arr[i - offset] = _in[i];
            return arr;
        }

        // Copy for byte.
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static unsafe byte[] PointerToByteArray(byte* _in, int offset, int length)
        {
            byte[] arr = new byte[length - offset];
            for (int i = offset; i < length; i++)
                arr[i - offset] = _in[i];
            return arr;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static unsafe uint[] PointerToUInt32Array(uint* _in, int offset, int length)
        {
            uint[] arr = new uint[length - offset];
            for (int i = offset; i < length; i++)
                arr[i - offset] = _in[i];
            return arr;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IntPtr StructToUnmanaged<T>(T structure) where T : struct
        {
            // The pointer is returned with its memory still allocated, so it must later go to
            // Marshal.FreeHGlobal, for example through UnmanagedToStruct with freeMemoryOccupied
            // true; passing false means nothing already at ptr is released first.
            IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(structure));
            Marshal.StructureToPtr(structure, ptr, false);

            return ptr;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static T UnmanagedToStruct<T>(IntPtr ptr, bool freeMemoryOccupied) where T : struct
        {
            // The unmanaged bytes are copied into a new T before any free, so the returned value
            // stays valid after the memory is released.
            T structure = (T)Marshal.PtrToStructure(ptr, typeof(T));

            if (freeMemoryOccupied == true)
                Marshal.FreeHGlobal(ptr);

            return structure;
        }
    }
}
