/*
 * Carries one value of any type with an event; the value is set in the constructor and can
 * afterwards only be read.
 */
using System;

namespace Shared
{
    class ValueEventArgs<T0> : EventArgs
    {
        private T0 argsValue;
        public ValueEventArgs(T0 value)
        {
            ArgsValue = value;
        }

        public T0 ArgsValue
        {
            get
            {
                return argsValue;
            }
            private set
            {
                argsValue = value;
            }
        }
    }
}
