/*
 * Reads comma-separated X,Y,Z rows, builds a route graph from them with DIJKSTRA.Generate and
 * times the shortest-route search between two fixed node indices. It prints the algorithm version,
 * the number of points on the route and the elapsed time.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Wayback;

class Program
{
    static void Main(string[] args)
    {
        Console.WriteLine("Wayback!");

        DIJKSTRA m = new DIJKSTRA();

        List<Point3D> point3D = new List<Point3D>();
        using (StreamReader sr = new StreamReader(args.Length > 0 ? args[0] : "D:\\Lavoro\\VisualStudio\\Wayback\\Test\\Experiment_03_Rome_IT.csv"))
        {
            String[] lines = sr.ReadToEnd().Split('\n').ToList().FindAll(p => p.Length > 0).ToArray();
            foreach (var itm in lines)
            {
                if (itm.Length > 0)
                {
                    // Trim removes the carriage return that CRLF files leave after splitting on
                    // '\n'. Rows with fewer than three fields are skipped, and extra fields are
                    // ignored.
                    var fields = itm.Trim().Split(',');
                    if (fields.Length >= 3)
                    {
                        // InvariantCulture makes '.' the decimal separator on any machine locale.
                        // A non-numeric field throws and ends the program.
                        double X = Convert.ToDouble(fields[0], CultureInfo.InvariantCulture);
                        double Y = Convert.ToDouble(fields[1], CultureInfo.InvariantCulture);
                        double Z = Convert.ToDouble(fields[2], CultureInfo.InvariantCulture);
                        Point3D oPoint = new Point3D(X, Y, Z);
                        point3D.Add(oPoint);
                    }
                }
            }
        }

        System.Diagnostics.Stopwatch stopWatch = new System.Diagnostics.Stopwatch();
        stopWatch.Start();
        // 10 and 1213 are node indices. These match the order of the parsed rows because a fresh
        // DIJKSTRA numbers the track's points first.
        List<Point3D> oPath = m.Generate(point3D, 10, 1213);
        stopWatch.Stop();

        // Get the elapsed time as a TimeSpan value.
        TimeSpan ts = stopWatch.Elapsed;

        // Format and display the TimeSpan value.
        string elapsedTime = String.Format("{0:00}:{1:00}:{2:00}.{3:00}",
            ts.Hours, ts.Minutes, ts.Seconds,
            ts.Milliseconds / 10);

        Console.WriteLine("Version " + DIJKSTRA.Version);
        Console.WriteLine("nStep " + oPath.Count().ToString());
        Console.WriteLine("RunTime " + elapsedTime);
    }
}
