namespace RalleLin.TraceMath
{
    /// <summary>
    /// Specifies the way that the math operation is to be calculated.
    /// RealTime calculation will cause it to be updated whenever new data is available if new data is available.
    /// OneTime will cause the calculation to be done once.
    /// </summary>
    public enum MathCalculationType
    {
        /// <summary>
        /// OneTime is 0, so a field that was never set calculates once.
        /// </summary>
        OneTime,
        RealTime
    }
}
