namespace City.Data
{
    /// <summary>
    /// One piece of a path: a line, arc or curve that knows its own extent.
    /// </summary>
    public interface ISegment : ICurve, IGeometry
    {
        Envelope Envelope { get; }
    }
}
