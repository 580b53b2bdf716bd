namespace Wayback
{
    /// <summary>
    /// Links two indices in DIJKSTRA's node list, and the search walks it both ways. tr is the
    /// track number, which the two-argument constructor leaves at 0.
    /// </summary>
    public class Segment
    {
        public Segment(int _n1, int _n2)
        {
            n1 = _n1;
            n2 = _n2;
        }
        public Segment(int _n1, int _n2, int _tr)
        {
            n1 = _n1;
            n2 = _n2;
            tr = _tr;
        }
        public int tr { get; set; }
        public int n1 { get; set; }
        public int n2 { get; set; }
    }
}
