/*
 * Tests the three Generate overloads of DIJKSTRA: one track, a track added to an existing graph,
 * and a list of tracks. Each call takes start and end node indices and returns the way as points.
 * Indices maps those points back to node numbers, where crossing nodes follow the track points.
 * The tests also check crossing coordinates and best_distance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Wayback
{
    public class DIJKSTRATests
    {
        /// <summary>
        /// Its first and third segments cross at (5,15) when both have height 0 there.
        /// </summary>
        private static List<Point3D> SelfCrossingTrack(double z)
        {
            return new List<Point3D> { new Point3D(0, 10, 0), new Point3D(10, 20, 0), new Point3D(10, 10, z), new Point3D(0, 20, z) };
        }

        /// <summary>
        /// IndexOf gives the first node equal to each point, or -1 if there is none.
        /// </summary>
        private static int[] Indices(DIJKSTRA m, List<Point3D> path)
        {
            return path.Select(p => m.GetNodes().IndexOf(p)).ToArray();
        }

        [Fact]
        public void GenerateOneTrackGoesThroughCrossingsOnTheSameFloor()
        {
            DIJKSTRA m = new DIJKSTRA();
            List<Point3D> path = m.Generate(SelfCrossingTrack(0), 0, 2);
            // The crossing becomes node 4, after the four track points. The way is 0 to (5,15) to
            // 2, and each leg is sqrt(5²+5²) = sqrt(50).
            Assert.Equal(new[] { 0, 4, 2 }, Indices(m, path));
            Assert.Equal(5, path[1].X);
            Assert.Equal(15, path[1].Y);
            Assert.Equal(2 * Math.Sqrt(50), m.best_distance, 9);

            m = new DIJKSTRA();
            path = m.Generate(SelfCrossingTrack(5), 0, 2);
            // At z=5 the segments pass at different heights, so no crossing node is added.
            Assert.Equal(4, m.GetNodes().Count);
            Assert.Equal(new[] { 0, 1, 2 }, Indices(m, path));
            // Leg 0 to 1 is sqrt(10²+10²) = sqrt(200). Leg 1 to 2, from (10,20,0) to (10,10,5), is
            // sqrt(10²+5²) = sqrt(125).
            Assert.Equal(Math.Sqrt(200) + Math.Sqrt(125), m.best_distance, 9);

            // A repeated point lies at distance 0, and the way goes on from it.
            m = new DIJKSTRA();
            path = m.Generate(new List<Point3D> { new Point3D(0, 0, 0), new Point3D(0, 0, 0), new Point3D(10, 0, 0) }, 0, 2);
            Assert.Equal(new[] { 0, 1, 2 }, Indices(m, path));

            // Segment 2 runs with constant X, and segments 0 and 4 cross it.
            m = new DIJKSTRA();
            path = m.Generate(new List<Point3D> { new Point3D(0, 5, 0), new Point3D(10, 5, 0), new Point3D(5, 10, 0), new Point3D(5, 0, 0), new Point3D(0, 2, 0), new Point3D(10, 3, 0) }, 0, 5);
            // Node 6 is (5,5) and node 7 is (5,2.5). The expected way reaches 7 through node 3
            // (5,0), the lower end of segment 2.
            Assert.Equal(new[] { 0, 6, 3, 7, 5 }, Indices(m, path));
        }

        [Fact]
        public void GenerateAppendedTrackLinksItsOwnCrossing()
        {
            DIJKSTRA m = new DIJKSTRA();
            m.Generate(new List<Point3D> { new Point3D(0, 0, 0), new Point3D(10, 0, 0), new Point3D(20, 0, 0) }, 0, 2);
            List<Point3D> path = m.Generate(SelfCrossingTrack(0), 3, 5);
            // The added points become nodes 3 to 6, and their crossing becomes node 7.
            Assert.Equal(new[] { 3, 7, 5 }, Indices(m, path));
            // No segment joins the first track (nodes 0 to 2) to the added one.
            Assert.DoesNotContain(m.GetSegments(), s => (s.n1 < 3) != (s.n2 < 3));
        }

        [Fact]
        public void GenerateTracksGoesThroughTheirCrossing()
        {
            DIJKSTRA m = new DIJKSTRA();
            List<List<Point3D>> tracks = new List<List<Point3D>>
            {
                new List<Point3D> { new Point3D(0, 0, 0), new Point3D(10, 10, 0), new Point3D(20, 10, 0) },
                new List<Point3D> { new Point3D(0, 10, 0), new Point3D(10, 0, 0), new Point3D(20, 0, 0) }
            };
            List<Point3D> path = m.Generate(tracks, 0, 5);
            // Crossing node 6 is (5,5). The way then follows the second track to (10,0) and
            // (20,0).
            Assert.Equal(new[] { 0, 6, 4, 5 }, Indices(m, path));
            Assert.Equal(new[] { 1, 1, 2, 2 }, path.Select(p => p.tr));
            Assert.Equal(5, path[1].X);
            Assert.Equal(5, path[1].Y);
            Assert.Equal(2 * Math.Sqrt(50) + 10, m.best_distance, 9);

            // Segment 1, odd and next to the others in the list, crosses segments 0 and 2, the
            // last one; both run with constant X.
            tracks = new List<List<Point3D>>
            {
                new List<Point3D> { new Point3D(5, 0, 0), new Point3D(5, 10, 0) },
                new List<Point3D> { new Point3D(0, 5, 0), new Point3D(10, 5, 0) },
                new List<Point3D> { new Point3D(8, 0, 0), new Point3D(8, 10, 0) }
            };
            path = m.Generate(tracks, 0, 5);
            // The indices start again at 0, so this call rebuilds the nodes. Node 6 is (5,5) and
            // node 7 is (8,5).
            Assert.Equal(new[] { 0, 6, 3, 7, 5 }, Indices(m, path));

            // Without the middle track no way leads from the first track to the last.
            tracks.RemoveAt(1);
            // The two parallel tracks never cross, so the way is empty.
            Assert.Empty(m.Generate(tracks, 0, 3));
        }
    }
}
