namespace BasicsWinCtrl
{
    /// <summary>
    /// A <see cref="CoordinateSystemF"/> that carries a lock flag telling its users that the system is not to be changed.
    /// </summary>
    public class CoordinateSystemLockableF : CoordinateSystemF
    {
        public CoordinateSystemLockableF(CoordinateSystemF From) : base(From)
        {
        }

        public bool Locked = false;

        public override object Clone() { return new CoordinateSystemLockableF(this) { Locked = Locked }; }
    }
}
