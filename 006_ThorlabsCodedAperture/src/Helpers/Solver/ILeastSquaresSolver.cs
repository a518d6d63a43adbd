/*
 * Names three selectable least-squares solvers and the contract a solver implements: Solve returns
 * components through an out array.
 */
namespace Thorlabs.CodedAperture.Helpers.Solver
{
    public enum LeastSquaresSolvers
    {
        PLS,
        NNLS,
        MathNet_Nnls
    }

    public interface ILeastSquaresSolver
    {
        void Solve(double[][] trainingSet, double[] unknown, out double[] components);
    }
}
