namespace PelviRen.Datasets.Clone
{
    /// <summary>
    /// Marks a dataset that offers both a deep and a shallow copy of itself.
    /// </summary>
    public interface IFlexibleClone<Datatype>
    {
    }
}
