using System;
using System.Collections.Generic;
using System.Windows;
using System.Collections;
using System.Runtime;
using System.Runtime.CompilerServices;

namespace Graphics.BitmapExtensions
{
    /// <summary>
    /// DouglasPeucker is the traditional reduction algorithm for point List simplification using recursion
    /// </summary>
    public static class DouglasPeucker
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static List<Point> DouglasPeuckerReduction(List<Point> Points, Double Tolerance)
        {
            // Fewer than three points cannot lose any. The same list instance comes back, not a
            // copy, and null comes back as null.
            if (Points == null || Points.Count < 3)
                return Points;

            Int32 firstPoint = 0;
            Int32 lastPoint = Points.Count - 1;
            List<Int32> pointIndexsToKeep = new List<Int32>(Points.Count);

            //Add the first and last index to the keepers
            pointIndexsToKeep.Add(firstPoint);
            // The original last index stays kept even when the loop below moves lastPoint back
            // past copies of the first point.
            pointIndexsToKeep.Add(lastPoint);

            //The first and the last point cannot be the same
            while (lastPoint > firstPoint && Points[firstPoint].Equals(Points[lastPoint]))
            {
                // Equal ends would give PerpendicularDistance a zero base, so the search range is
                // shortened instead.
                lastPoint--;
            }

            Reduce(Points, firstPoint, lastPoint, Tolerance, ref pointIndexsToKeep);

            List<Point> returnPoints = new List<Point>(pointIndexsToKeep.Count);
            // Reduce adds each farthest index before searching its two halves, so indices arrive
            // out of order. Sorting restores the input order of the points.
            pointIndexsToKeep.Sort();
            foreach (int index in pointIndexsToKeep)
            {
                returnPoints.Add(Points[index]);
            }

            return returnPoints;
        }

        /// <summary>
        /// Adds to pointIndexsToKeep the interior points of firstPoint..lastPoint that must stay.
        /// Both ends are expected to be in the list already.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void Reduce(List<Point> points, int firstPoint, int lastPoint, Double tolerance, ref List<Int32> pointIndexsToKeep)
        {
            double localChoose = 0.0;	// max distance of points from cut off 
            int indexFarthest = 0;	// index from which the maximum point is choosen

            // choose a point from which the cut will occur
            for (int i = firstPoint; i < lastPoint; i++)
            {
                // calculate the distance of the points
                double distance = PerpendicularDistance(points[firstPoint], points[lastPoint], points[i]);

                // The comparison is strict, so the end point itself, at distance 0, is never
                // picked, and ties keep the earlier index.
                if (distance > localChoose)
                {
                    localChoose = distance;
                    indexFarthest = i;
                }
            }

            // check for cut off and recures
            if (localChoose > tolerance && indexFarthest != 0)
            {
                // The farthest point becomes an end of both halves, so it is kept and each half is
                // searched again.
                pointIndexsToKeep.Add(indexFarthest);

                Reduce(points, firstPoint, indexFarthest, tolerance, ref pointIndexsToKeep);
                Reduce(points, indexFarthest, lastPoint, tolerance, ref pointIndexsToKeep);
            }
        }

        /// <summary>
        /// Twice the triangle area divided by the base length. Equal Point1 and Point2 give 0/0,
        /// which is NaN, and NaN never compares greater than localChoose.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double PerpendicularDistance(Point Point1, Point Point2, Point Point)
        {
            // Area = |(1/2)(x1(y2 - y3) + x2(y3 - y1) + x3(y1-y2))|    
            double area = Math.Abs(0.5 * (Point1.X * Point2.Y + Point2.X *
            Point.Y + Point.X * Point1.Y - Point2.X * Point1.Y - Point.X *
            Point2.Y - Point1.X * Point.Y));

            // Bottom = sqrt((x1-x2)^2 + (y1-y2)^2) 
            double bottom = Math.Sqrt(SquareDelta(Point1.X - Point2.X) + SquareDelta(Point1.Y -
            Point2.Y));
            // Example: Point1 (0,0), Point2 (4,0), Point (1,3) give area 6 and bottom 4, so the
            // distance is 6 / 4 * 2 = 3.
            return (area / bottom) * 2;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static double Square(double value)
        {
            return value * value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static double SquareDelta(double value)
        {
            return Square(value);
        }
    }

    /// <summary>
    /// DouglasPeuckerOptimized is an optimized for speed, collections and methods call
    /// </summary>
    public static class DouglasPeuckerOptimized
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        /// <summary>
        /// Iterative Douglas-Peucker line-simplification implementation using an explicit stack.
        /// </summary>
        /// <param name="points">The points that make up the line.</param>
        /// <param name="startIndex">The index where the simplification should begin.</param>
        /// <param name="lastIndex">The index where the simplification routine should end.</param>
        /// <param name="epsilon">The distance tolerance to use.</param>
        /// <returns>A bit array with one bit for each point involved - where the bit is set to
        /// false if that bit should be removed, or true if the bit should be kept.</returns>
        static public BitArray DouglasPeucker(List<Point> points, int startIndex, int lastIndex, double epsilon)
        {
            // Pending index ranges are taken from this stack instead of by recursion.
            var stk = new Stack<KeyValuePair<int, int>>();
            stk.Push(new KeyValuePair<int, int>(startIndex, lastIndex));

            // Bits are indexed from the first startIndex. startIndex is reused for every popped
            // range, so the original value is held here.
            var offset = startIndex;
            // Every bit starts true and only interior points of a range are ever cleared, so both
            // outer ends always stay set. An empty list gives lastIndex -1 and zero bits.
            var bitArray = new BitArray(lastIndex - startIndex + 1, true);
            while (stk.Count > 0)
            {
                var ind = stk.Peek();
                startIndex = ind.Key;
                lastIndex = stk.Peek().Value;
                stk.Pop();

                double dmax = 0.0;
                // If every interior point lies on the chord, dmax stays 0 and, for a non-negative
                // epsilon, the whole range is dropped.
                int index = startIndex;

                for (int i = index + 1; i < lastIndex; ++i)
                {
                    // Only points still marked as kept are measured.
                    if (bitArray[i - offset] == true)
                    {
                        currentPoint = points[i];
                        segmentStart = points[startIndex];
                        segmentEnd = points[lastIndex];
                        var d = PointLineDistance(ref currentPoint, ref segmentStart, ref segmentEnd);

                        if (d > dmax)
                        {
                            index = i;
                            dmax = d;
                        }
                    }
                }

                if (dmax > epsilon)
                {
                    // Both new ranges share index as an end, so the farthest point is never
                    // cleared. Only the bits are returned, so the push order does not change the
                    // result.
                    stk.Push(new KeyValuePair<int, int>(startIndex, index));
                    stk.Push(new KeyValuePair<int, int>(index, lastIndex));
                }
                else
                {
                    // Set to 'false' all points whose distance is below threshold
                    for (int i = startIndex + 1; i < lastIndex; ++i)
                        bitArray[i - offset] = false;
                }
            }

            return bitArray;
        }

        /// <summary>
        /// Gets a set of points representing a given geometry, which has been pared
        /// down to more efficiently represent the constitutional shape.
        /// </summary>
        /// <param name="points">The point geometry to simplify.</param>
        /// <param name="epsilon">The tolerance value.</param>
        /// <returns>A set of points representing a given geometry simplified on
        /// some epsilon threshold.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static public List<Point> DouglasPeucker(List<Point> points, double epsilon)
        {
            // An empty list gives an empty result, and a new list is always returned, even when
            // nothing is removed.
            var bitArray = DouglasPeucker(points, 0, points.Count - 1, epsilon);

            var results = new List<Point>();
            for (int i = 0, count = points.Count; i < count; ++i)
            {
                if (bitArray[i] == true)
                    results.Add(points[i]);
            }

            return results;
        }

        /// <summary>
        /// Calculates the perpendicular distance from a point to a line.
        /// </summary>
        /// <param name="point">the point</param>
        /// <param name="start">start of the line</param>
        /// <param name="end">end of the line</param>
        /// <returns>the perpendicular distance</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static double PointLineDistance(ref Point point, ref Point start, ref Point end)
        {
            // Equal ends would make d zero, so the plain distance to that point is used instead.
            if (start == end)
            {
                return Distance(ref point, ref start);
            }
            // Example: start (0,0), end (4,0), point (1,3) give n = |4·(0−3) − (0−1)·0| = 12 and d
            // = 4, so the distance is 3.
            var n = AbsoluteValue((end.X - start.X) * (start.Y - point.Y) - (start.X - point.X) * (end.Y - start.Y));
            var d = Math.Sqrt((end.X - start.X) * (end.X - start.X) + (end.Y - start.Y) * (end.Y - start.Y));
            return n / d;
        }

        // Sometimes the line you're cutting is actually a single point. In this case, we can't
        // calculate the perp distance (we get a divby 0 error). Instead, we calculate the distance.
        [MethodImpl(MethodImplOptions.NoInlining)]
        static double Distance(ref Point first, ref Point second)
        {
            var dx = second.X - first.X;
            var dy = second.Y - first.Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }

        static Point currentPoint = new Point();
        static Point segmentStart = new Point();
        static Point segmentEnd = new Point();

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static double AbsoluteValue(double value)
        {
            return Math.Abs(value);
        }
    }
}
