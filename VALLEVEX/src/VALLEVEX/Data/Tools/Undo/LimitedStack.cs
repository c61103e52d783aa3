/*
 * Fixed-capacity stack kept in a ring buffer: _headIndex marks the oldest item, _count the number
 * held, and LastIndex derives the top slot from both. Pushing past capacity moves the head forward
 * so that the oldest item is overwritten. Pop and Peek work on the top, and ToArray lists items
 * oldest first.
 */
using System.Runtime.CompilerServices;

namespace VALLEVEX.Data.Tools.Undo
{
    public class LimitedStack<T>
    {
        private int _count;
        private T[] _items;
        private int _headIndex;

        /// <summary>Holds at most maxItemCount items; pushing more drops the oldest.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public LimitedStack(int maxItemCount)
        {
            _items = new T[maxItemCount];
        }

        public int MaxItemCount
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _items.Length; }
        }

        public int Count
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _count; }
        }

        // Основной индекс
        private int LastIndex
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (_headIndex + _count - 1) % _items.Length; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public T Pop()
        {
            // An empty stack yields default(T), which cannot be told apart from a stored default
            // value.
            if (_count == 0) return default(T);

            int index = LastIndex;
            T item = _items[index];
            // Clears the slot so the array no longer holds a reference to the popped item.
            _items[index] = default(T);
            _count--;

            return item;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public T Peek()
        {
            if (_count == 0) return default(T);
            return _items[LastIndex];
        }

        /// <summary>
        /// With a capacity of 0, the first Push throws DivideByZeroException from the modulo.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Push(T item)
        {
            // Если уже достигнут максимальный уровень отката, последняя запись будет затерта
            if (_count == _items.Length)
                _headIndex = (_headIndex + 1) % _items.Length;
            else
                _count++;

            _items[LastIndex] = item;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Clear()
        {
            _items = new T[_items.Length];
            _count = 0;
            _headIndex = 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public T[] ToArray()
        {
            T[] items = new T[_count];

            for (int index = 0; index < _count; index++)
                items[index] = _items[(_headIndex + index) % _items.Length];

            return items;
        }
    }
}
