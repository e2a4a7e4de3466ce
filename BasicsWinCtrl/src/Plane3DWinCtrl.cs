namespace BasicsWinCtrl
{
  /// <summary>
  /// Control defining a plane in 3-D space.
  /// </summary>
  public class Plane3DWinCtrl : BaseControl
  {
    /// <summary>
    /// The ways a plane can be given.
    /// </summary>
    public enum PlaneDefinitionModes
    {
      TriplePoints,
      LineAndAngle,
      OffsetAndDirections,
      OffsetAndNormal,
      OffsetAndAngles,
    }
  }
}
