namespace DortaTo
{
    // the interpolation function are being used in the likelihood evaluate methods extensively so the interpolated functions
    // should be convenient, e.g., the use of an interator should be avoided so that we can access the elements of the vectors 
    // directly.
    public interface IInterpolationFunction
    {
        /// <summary>
        /// called when the base function data is updated (x,y) are the new data values
        /// </summary>
        /// <param name="x">base x variable</param>
        /// <param name="y">base function value</param>
        void UpdateData(double[] x,double[] y);
    }

    /// <summary>
    /// Function whose shape is set by editable basis points rather than by named parameters.
    /// </summary>
    public interface IModifiableFunction
    {
        /// <summary>
        /// Replacing the array redefines the function through its points.
        /// </summary>
        BasisPoint[] BasisPoints { get; set; }
    }
}
