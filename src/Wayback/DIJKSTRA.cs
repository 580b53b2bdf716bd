/*
 * Builds an undirected graph from 3D polylines and finds the shortest route between two nodes by
 * distance. Both Generate overloads add each track's points as nodes and join consecutive points
 * with segments. They then add a node wherever two segments cross in plan view at heights closer
 * than half of floor_separation, and link it to the four endpoints of the crossed segments.
 * Execute runs a Dijkstra-style search over those lists by index, and stores the route in
 * best_path and its length in best_distance. The single-track Generate appends to whatever earlier
 * calls left in the lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace Wayback
{
    public class DIJKSTRA
    {
        public static readonly string Version = "20240731.A";

        /// <summary>
        /// A node's index in this list is its id in segments, in Execute and in the start and stop
        /// arguments.
        /// </summary>
        private List<Point3D> nodes = new List<Point3D>();
        /// <summary>
        /// Each segment joins two node indices, and Execute walks it in both directions.
        /// </summary>
        private List<Segment> segments = new List<Segment>();
        /// <summary>
        /// Each Execute refills this list in place, so a list returned earlier changes on the next
        /// run.
        /// </summary>
        private List<Point3D> best_path = new List<Point3D>();

        /// <summary>
        /// Sum of the 3D edge lengths along the route. It stays at 1E9 when the finish was never
        /// reached.
        /// </summary>
        public double best_distance { get; private set; }
        /// <summary>
        /// Crossing segments are joined only when their heights at the crossing differ by less than
        /// half of this. With the default 3 that is 1.5, so heights 10 and 11 join while 10 and 13
        /// do not.
        /// </summary>
        public double floor_separation { get; set; }
        public DIJKSTRA()
        {
            floor_separation = 3;
            nodes.Clear();
            segments.Clear();
        }
        public List<Point3D> GetNodes()
        {
            return nodes;
        }
        public List<Segment> GetSegments()
        {
            return segments;
        }
        public List<Point3D> GetBestPath()
        {
            return best_path;
        }

        /// <summary>
        /// Each loop pass settles one node, the unsettled reached node with the lowest tentative
        /// score, and every node keeps the full index path that gave its score. Start and finish
        /// must be valid node indices. Equal values return just that node with distance 0, and an
        /// unreachable finish returns an empty path.
        /// </summary>
        internal List<Point3D> Execute(int start_id, int finish_id)
        {
            int node_nr = nodes.Count;
            // A node is marked true once its shortest distance is fixed, and settled nodes are
            // never updated again.
            bool[] node_status = new bool[node_nr];
            // Column 0 holds each node's score from the previous pass and column 1 the score being
            // built in this pass. A value of 0 means the node has not been scored yet.
            double[,] node_score = new double[node_nr, 2];
            double[] best_score = new double[node_nr];
            // A non-empty list means the node has been reached, and it holds node indices from the
            // start to that node.
            List<List<int>> best_sequence = new List<List<int>>();

            for (int i = 0; i < node_nr; i++)
            {
                best_score[i] = 1E9;
                node_score[i, 0] = 0;
                node_score[i, 1] = 0;
                best_sequence.Add(new List<int>());
            }

            int current_node_idx = start_id;
            node_status[start_id] = true;
            best_score[current_node_idx] = 0;
            node_score[current_node_idx, 1] = 0;
            best_sequence.ElementAt(current_node_idx).Add(start_id);

            // The loop ends when the finish is settled, when no reached node is left to settle, or
            // when the fallback index step runs past the last node.
            while (!node_status[finish_id])
            {
                // The previous pass's scores become the baseline this pass compares against.
                for (int i = 0; i < node_nr; i++)
                {
                    node_score[i, 0] = node_score[i, 1];
                }
                // The node just settled drops its tentative score; best_score keeps its distance.
                node_score[current_node_idx, 1] = 0;

                // Segments are undirected, so neighbours come from both ends. Each pass scans the
                // whole segment list.
                List<Segment> next_segments = segments.FindAll(p => p.n1 == current_node_idx);
                List<Segment> prev_segments = segments.FindAll(p => p.n2 == current_node_idx);
                List<int> linked_nodes = new List<int>();
                foreach (var itm in next_segments)
                {
                    linked_nodes.Add(itm.n2);
                }
                foreach (var itm in prev_segments)
                {
                    linked_nodes.Add(itm.n1);
                }

                for (int i = 0; i < linked_nodes.Count; i++)
                {
                    int next_node_idx = linked_nodes[i];
                    if (!node_status[next_node_idx])
                    {
                        double distance = Math.Sqrt(
                            (nodes[current_node_idx].X - nodes[next_node_idx].X) * (nodes[current_node_idx].X - nodes[next_node_idx].X) +
                            (nodes[current_node_idx].Y - nodes[next_node_idx].Y) * (nodes[current_node_idx].Y - nodes[next_node_idx].Y) +
                            (nodes[current_node_idx].Z - nodes[next_node_idx].Z) * (nodes[current_node_idx].Z - nodes[next_node_idx].Z)
                            );
                        double prev_score = node_score[next_node_idx, 0];
                        // node_score[current,0] still holds the current node's score, because it
                        // was copied before column 1 was zeroed.
                        double new_score = node_score[current_node_idx, 0] + distance;
                        // A first score is always taken. After that, a node keeps its old score
                        // unless the new route is strictly shorter: a node scored 8, reached again
                        // from a node at 3 over an edge of 4, gets 7 < 8, so its score and path
                        // are replaced.
                        if (prev_score == 0 || prev_score > new_score)
                        {
                            node_score[next_node_idx, 1] = new_score;
                            best_sequence.ElementAt(next_node_idx).Clear();
                            // The neighbour's path becomes the current node's path followed by the
                            // neighbour itself.
                            best_sequence.ElementAt(next_node_idx).AddRange(best_sequence.ElementAt(current_node_idx));
                            best_sequence.ElementAt(next_node_idx).Add(linked_nodes[i]);
                        }
                        else
                        {
                            node_score[next_node_idx, 1] = node_score[next_node_idx, 0];
                        }
                    }
                }

                // Candidates are the unsettled nodes reached so far, those at distance 0 among them.
                List<int> idxs = new List<int>();
                List<double> vals = new List<double>();
                for (int i = 0; i < node_nr; i++)
                {
                    if (!node_status[i] && best_sequence.ElementAt(i).Count > 0)
                    {
                        idxs.Add(i);
                        vals.Add(node_score[i, 1]);
                    }
                }
                if (vals.Count > 0)
                {
                    // Ties go to the lowest node index, since FindIndex returns the first match.
                    double minValue = vals.Min();
                    if (idxs.Count >= 0)
                    {
                        int minIndex = vals.FindIndex(p => p == minValue);
                        if (minIndex >= 0)
                        {
                            // The chosen node is settled with its tentative score as its final
                            // distance, and it is the node expanded on the next pass.
                            current_node_idx = idxs[minIndex];
                            best_score[current_node_idx] = node_score[current_node_idx, 1];
                            node_status[current_node_idx] = true;
                        }
                        else
                        {
                            if (++current_node_idx >= node_nr) break;
                        }
                    }
                }
                else
                {
                    // With no candidate left, the finish cannot be reached from the start.
                    break;
                }
            }
            // Path indices become the node objects themselves, so the returned points are the same
            // instances held in nodes.
            List<int> best_sequence_index = best_sequence.ElementAt(finish_id);
            best_path.Clear();
            foreach (int s in best_sequence_index)
            {
                best_path.Add(nodes[s]);
            }
            best_distance = best_score[finish_id];
            return best_path;
        }

        /// <summary>
        /// Appends one track to the graph, offsetting its node ids by the nodes already present,
        /// links its self-crossings and runs Execute. start and stop are indices into the whole
        /// node list. An empty point list throws, because the last point is read at index -1.
        /// </summary>
        public List<Point3D> Generate(List<Point3D> point3D, int start, int stop)
        {
            int original_point_count = point3D.Count();
            int current_point_count = nodes.Count();
            // Crossing nodes are numbered after the track's own points, by their place in the
            // node list.
            int point_count = current_point_count + original_point_count;

            // Every point but the last gets a segment to its successor, so 4 points give 3
            // segments.
            for (int i = 0; i < original_point_count - 1; i++)
            {
                nodes.Add(new Point3D(point3D[i].X, point3D[i].Y, point3D[i].Z));
                segments.Add(new Segment(i + current_point_count, i + 1 + current_point_count));
            }
            nodes.Add(new Point3D(point3D[original_point_count - 1].X, point3D[original_point_count - 1].Y, point3D[original_point_count - 1].Z));

            double x_num = 0;
            double x_den = 0;
            double x1 = 0;
            double y1 = 0;
            double z1 = 0;
            double x2 = 0;
            double y2 = 0;
            double z2 = 0;
            double x3 = 0;
            double y3 = 0;
            double z3 = 0;
            double x4 = 0;
            double y4 = 0;
            double z4 = 0;
            double xc = 0;
            double yc = 0;
            double tcA = 0;
            double tcB = 0;
            double zmAB = 0;
            double zmCD = 0;

            // Segment i, from point i to i+1, is tested only against segments that start two or
            // more points later, so neighbours sharing a point are skipped. Segments added for
            // crossings are never tested.
            for (int i = 0; i < original_point_count - 2; i++)
            {
                x1 = point3D[i].X;
                y1 = point3D[i].Y;
                z1 = point3D[i].Z;
                x2 = point3D[i + 1].X;
                y2 = point3D[i + 1].Y;
                z2 = point3D[i + 1].Z;
                bool have_crossing;
                for (int j = i + 2; j < original_point_count - 1; j++)
                {
                    x3 = point3D[j].X;
                    y3 = point3D[j].Y;
                    z3 = point3D[j].Z;
                    x4 = point3D[j + 1].X;
                    y4 = point3D[j + 1].Y;
                    z4 = point3D[j + 1].Z;
                    have_crossing = false;
                    // This is the intersection of the two segments' lines in the XY plane, and Z
                    // plays no part. When x_den is 0, for parallel or zero-length segments, xc and
                    // yc come out infinite or NaN, and the range test below rejects them.
                    x_num = (x3 - x4) * (x1 * y2 - y1 * x2) - (x1 - x2) * (x3 * y4 - y3 * x4);
                    x_den = (x1 - x2) * (y3 - y4) - (y1 - y2) * (x3 - x4);
                    double y_num = (y3 - y4) * (x1 * y2 - y1 * x2) - (y1 - y2) * (x3 * y4 - y3 * x4);
                    xc = x_num / x_den;
                    yc = y_num / x_den;
                    // This is the position along each segment measured on X, or on Y for a segment
                    // with constant X. For example, x1=0, x2=10, xc=4 gives 0.4.
                    tcA = x2 != x1 ? (xc - x1) / (x2 - x1) : (yc - y1) / (y2 - y1);
                    tcB = x4 != x3 ? (xc - x3) / (x4 - x3) : (yc - y3) / (y4 - y3);
                    // Each segment's height at the crossing is interpolated linearly from its
                    // position along that segment.
                    zmAB = z1 + tcA * (z2 - z1);
                    zmCD = z3 + tcB * (z4 - z3);
                    // Strict bounds reject crossings that fall exactly on an endpoint, which also
                    // covers segments that only touch.
                    if (tcA > 0 && tcA < 1 && tcB > 0 && tcB < 1)
                    {
                        if (Math.Abs(zmCD - zmAB) < (floor_separation / 2))
                        {
                            have_crossing = true;
                        }
                    }
                    if (have_crossing)
                    {
                        // The crossing node takes the mean of the two heights. Its four segments
                        // let a route switch tracks there, while the original segments stay in
                        // place.
                        nodes.Add(new Point3D(xc, yc, (zmCD + zmAB) / 2));
                        segments.Add(new Segment(i + current_point_count, point_count));
                        segments.Add(new Segment(point_count, i + 1 + current_point_count));
                        segments.Add(new Segment(j + current_point_count, point_count));
                        segments.Add(new Segment(point_count, j + 1 + current_point_count));
                        point_count++;
                    }
                }
            }
            return Execute(start, stop);
        }


        /// <summary>
        /// Rebuilds the graph from scratch out of several tracks. Each point and segment is tagged
        /// with its track number, starting at 1, and each point also gets its index within its
        /// track. Tracks are linked only through crossing nodes, and start and stop count over all
        /// points in input order.
        /// </summary>
        public List<Point3D> Generate(List<List<Point3D>> tracce, int start, int stop)
        {
            int original_point_count = 0;
            int current_point_count = 0;
            int point_count = 0;
            int track_nr = 1;

            nodes.Clear();
            segments.Clear();

            foreach (var traccia in tracce)
            {
                original_point_count = traccia.Count();
                point_count = original_point_count;
                current_point_count = nodes.Count();
                for (int i = 0; i < original_point_count - 1; i++)
                {
                    Point3D point = new Point3D(traccia[i].X, traccia[i].Y, traccia[i].Z, track_nr);
                    point.n = i;
                    nodes.Add(point);
                    segments.Add(new Segment(i + current_point_count, i + 1 + current_point_count, track_nr));
                }
                {
                    // A track's last point gets no outgoing segment, which keeps tracks apart. A
                    // one-point track becomes a lone node.
                    Point3D point = new Point3D(traccia[original_point_count - 1].X, traccia[original_point_count - 1].Y, traccia[original_point_count - 1].Z, track_nr);
                    point.n = original_point_count - 1;
                    nodes.Add(point);
                }
                track_nr++;
            }

            // Only the track segments counted here are tested, so segments added for crossings
            // below are never tested themselves.
            int segment_count = segments.Count();
            point_count = nodes.Count();
            original_point_count = nodes.Count();

            double x_num = 0;
            double x_den = 0;
            double x1 = 0;
            double y1 = 0;
            double z1 = 0;
            double x2 = 0;
            double y2 = 0;
            double z2 = 0;
            double x3 = 0;
            double y3 = 0;
            double z3 = 0;
            double x4 = 0;
            double y4 = 0;
            double z4 = 0;
            double xc = 0;
            double yc = 0;
            double tcA = 0;
            double tcB = 0;
            double zmAB = 0;
            double zmCD = 0;
            int tr = 0;

            // Segment i is tested against every later segment, but the next one when it shares an
            // endpoint with it.
            for (int i = 0; i < segment_count - 1; i++)
            {
                int an1 = segments[i].n1;
                int an2 = segments[i].n2;
                // A crossing node and all four of its segments take the track number of segment i,
                // including the two that reach segment j's endpoints.
                tr = nodes[an1].tr;
                x1 = nodes[an1].X;
                y1 = nodes[an1].Y;
                z1 = nodes[an1].Z;
                x2 = nodes[an2].X;
                y2 = nodes[an2].Y;
                z2 = nodes[an2].Z;
                for (int j = segments[i + 1].n1 == an2 ? i + 2 : i + 1; j < segment_count; j++)
                {
                    int bn1 = segments[j].n1;
                    int bn2 = segments[j].n2;
                    x3 = nodes[bn1].X;
                    y3 = nodes[bn1].Y;
                    z3 = nodes[bn1].Z;
                    x4 = nodes[bn2].X;
                    y4 = nodes[bn2].Y;
                    z4 = nodes[bn2].Z;
                    bool have_crossing = false;
                    // This is the same XY intersection and height test as the single-track
                    // overload, applied alike to segments of one track or of different tracks.
                    x_num = (x3 - x4) * (x1 * y2 - y1 * x2) - (x1 - x2) * (x3 * y4 - y3 * x4);
                    x_den = (x1 - x2) * (y3 - y4) - (y1 - y2) * (x3 - x4);
                    double y_num = (y3 - y4) * (x1 * y2 - y1 * x2) - (y1 - y2) * (x3 * y4 - y3 * x4);
                    xc = x_num / x_den;
                    yc = y_num / x_den;
                    tcA = x2 != x1 ? (xc - x1) / (x2 - x1) : (yc - y1) / (y2 - y1);
                    tcB = x4 != x3 ? (xc - x3) / (x4 - x3) : (yc - y3) / (y4 - y3);
                    zmAB = z1 + tcA * (z2 - z1);
                    zmCD = z3 + tcB * (z4 - z3);
                    if (tcA > 0 && tcA < 1 && tcB > 0 && tcB < 1)
                    {
                        if (Math.Abs(zmCD - zmAB) < (floor_separation / 2))
                        {
                            have_crossing = true;
                        }
                    }
                    if (have_crossing)
                    {
                        nodes.Add(new Point3D(xc, yc, (zmCD + zmAB) / 2, tr));
                        // point_count equals the node count before the Add, so it is the new
                        // node's index.
                        segments.Add(new Segment(an1, point_count, tr));
                        segments.Add(new Segment(point_count, an2, tr));
                        segments.Add(new Segment(bn1, point_count, tr));
                        segments.Add(new Segment(point_count, bn2, tr));
                        point_count++;
                    }
                }
            }
            return Execute(start, stop);
        }
    }
}
