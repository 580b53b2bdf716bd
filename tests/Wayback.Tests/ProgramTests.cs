using System;
using System.Globalization;
using System.IO;
using Xunit;

namespace Wayback
{
    public class ProgramTests
    {
        private static string[] Run(string csv)
        {
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try
            {
                typeof(DIJKSTRA).Assembly.EntryPoint.Invoke(null, new object[] { new string[] { csv } });
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString().Split(Environment.NewLine);
        }

        [Fact]
        public void MainPrintsVersionAndStepsOfTheShippedTrack()
        {
            // The 74 points are nodes 0 to 73: 36 passes between x=0 and x=50, one step up, then
            // 36 steep passes. Each pass crosses each steep pass, and the crossings are numbered
            // 74 + 36 * pass + steep pass, so node 1213 lies where pass 31 meets steep pass 23,
            // (28,-0.5) to (29,18.5). From node 10, (0,5), the shortest way runs along pass 10 to
            // its crossing with steep pass 23, up to that pass's top end (node 61) and back down
            // to node 1213: four nodes.
            string csv = Path.Combine(AppContext.BaseDirectory, "Experiment_03_Rome_IT.csv");
            string[] lines = Run(csv);
            Assert.Contains("Version 20240731.A", lines);
            Assert.Contains("nStep 4", lines);

            string messy = Path.GetTempFileName();
            File.WriteAllText(messy, "\n1,2\n" + File.ReadAllText(csv));
            // Decimal points are read as such where the culture writes a comma.
            CultureInfo culture = CultureInfo.CurrentCulture;
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                lines = Run(messy);
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }
            File.Delete(messy);
            Assert.Contains("nStep 4", lines);
        }
    }
}
