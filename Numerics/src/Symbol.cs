namespace Numerics
{
    /// <summary>
    /// Named integer constants used as parameter counts and indices.
    /// </summary>
    public static class Symbol
    {
        public const int Zero = 0;
        public const int One = 1;
        public const int Two = 2;
        public const int Three = 3;
        public const int Fifty = 50;
    }
}
