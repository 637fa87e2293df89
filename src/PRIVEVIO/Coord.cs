namespace PRIVEVIO
{
    /// <summary>
    /// Grid cell position; two coords are equal when both x and y match.
    /// </summary>
    public struct Coord
    {
        public int x, y;
        public Coord(int _x,int _y)
        {
            x = _x;
            y = _y;
        }

        public static bool operator ==(Coord a, Coord b)
        {
            // If both are null, or both are same instance, return true.
            if (System.Object.ReferenceEquals(a, b))
            {
                return true;
            }

            // If one is null, but not both, return false.
            if (((object)a == null) || ((object)b == null))
            {
                return false;
            }

            return a.x == b.x && a.y == b.y;
        }

        public static bool operator !=(Coord a, Coord b) => !(a == b);

        public override bool Equals(object obj)
        {
            // Throws if obj is not a Coord, rather than returning false.
            return Equals((Coord)obj);
        }

        public bool Equals(Coord other)
        {
            return other == this;
        }

        public override int GetHashCode()
        {
            // Sum of the parts, so (1,2) and (2,1) share a hash; equality still tells them apart.
            return this.x.GetHashCode() + this.y.GetHashCode();
        }
    }

}
