/*
 * Holds one X/Y pair of doubles; both values stay mutable after construction.
 */
namespace ShapeLib.Entity
{
    public class Coordinate
    {
        public Coordinate(double xx, double yy)
        {
            this.X = xx;
            this.Y = yy;
        }

        public double X { get; set; }
        public double Y { get; set; }
    }
}
