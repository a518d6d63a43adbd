namespace RalleLin.Analysis
{
    using System;
    using System.Drawing;

    /// <summary>
    /// Base class for analysis modes.
    /// All analysis modes inherits from this class. This class ensures the default values
    /// io <see cref="IAnalysisMode.Name"/>, <see cref="IAnalysisMode.Icon"/> ad <see cref="IAnalysisMode.Description"/>.
    /// Derived classes must override
    /// <ul>
    /// <li><see cref="IAnalysisMode.Name"/></li>
    /// <li><see cref="IAnalysisMode.Icon"/></li>
    /// <li><see cref="IAnalysisMode.Description"/></li>
    /// <li><see cref="NewController()"/></li>
    /// <li><see cref="NewResult()"/></li>
    /// </ul>
    /// <remarks>Any property of this class can be changed at runtime</remarks>
    /// </summary>
    public abstract class AnalysisModeBase : IAnalysisMode, IEquatable<IAnalysisMode>
    {
        /// <summary>
        /// All derived analysis mode must have his own name.
        /// This name must be different from all other analysis mode.
        /// This name must be different from <see cref="AnalysisModeBase.NonePlaceholder"/>.
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// All derived analysis may or may not have their own icon.
        /// Even if two analysis have the same icon, they are still different.
        /// Icon is only used for graphic representation of the analysis mode.
        /// </summary>
        public abstract Image Icon { get; }

        /// <summary>
        /// All derived analysis must have his own description to describe he what it does.
        /// </summary>
        public abstract string Description { get; }

        /// <summary>
        /// Derived class must create the correct <see cref="IAnalysisController"/> in this method.
        /// This function must create a new instance at each call.
        /// </summary>
        /// <returns>New instance of <see cref="IAnalysisController"/>.</returns>
        public abstract IAnalysisController NewController();

        /// <summary>
        /// Derived class must create the correct <see cref="IAnalysisResult"/> in this method.
        /// This function must create a new instance at each call.
        /// </summary>
        /// <returns>New instance of <see cref="IAnalysisResult"/>.</returns>
        public abstract IAnalysisResult NewResult();

        /// <summary>
        /// Derived class must create the correct <see cref="IAnalysisOptions"/> in this method.
        /// This function must create a new instance at each call.
        /// </summary>
        /// <returns>New instance of <see cref="IAnalysisOptions"/>.</returns>
        public abstract IAnalysisOptions NewOptions();

        /// <summary>
        /// Constructor.
        /// All properties are initialized on there default values.
        /// </summary>
        protected AnalysisModeBase()
        {
        }

        /// <summary>
        /// Returns a distinct value for a given analysis mode, dictated by its <see cref="Name"/>.
        /// </summary>
        public override int GetHashCode()
        {
            // Hash and equality rest on Name alone, so two modes with the same name are treated as
            // the same mode.
            return Name.GetHashCode();
        }

        /// <summary>
        /// Determines equivalence of two <see cref="IAnalysisMode"/> instances.
        /// Null compares to false. All casting are performed internally.
        /// </summary>
        public override bool Equals(object obj)
        {
            // Any IAnalysisMode can be compared, not only classes derived from this one.
            IAnalysisMode mode = obj as IAnalysisMode;
            if (mode == null)
            {
                return false;
            }
            return this.Equals(mode);
        }

        /// <summary>
        /// Determines equivalence of two instances. 
        /// </summary>
        /// <param name="other">An instance to compare to.</param>
        /// <returns>true if they are equal.</returns>
        public bool Equals(IAnalysisMode other)
        {
            // A null other compares to false.
            if (ReferenceEquals(other, null))
            {
                return false;
            }
            return this.Name.Equals(other.Name);
        }

        public static bool operator ==(AnalysisModeBase value1, AnalysisModeBase value2)
        {
            // Two nulls are equal; a null on one side only is not.
            if (ReferenceEquals(value1, null))
            {
                return ReferenceEquals(value2, null);
            }
            return value1.Equals(value2);
        }

        public static bool operator !=(AnalysisModeBase value1, AnalysisModeBase value2)
        {
            return !(value1 == value2);
        }

        public static bool operator ==(AnalysisModeBase value1, int value2)
        {
            // An int is never an IAnalysisMode, so this always returns false and != with an int
            // always returns true.
            return value1.Equals(value2);
        }

        public static bool operator !=(AnalysisModeBase value1, int value2)
        {
            return !(value1.Equals(value2));
        }

        public object Tag { get; set; }
    }
}
