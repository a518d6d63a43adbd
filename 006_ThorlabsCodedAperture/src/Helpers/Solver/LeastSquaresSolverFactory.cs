/*
 * GetSolver maps each solver enum value to a new solver instance behind the common
 * ILeastSquaresSolver interface. Any enum value not matched by a case leaves the result null.
 */
namespace Thorlabs.CodedAperture.Helpers.Solver
{
  public class LeastSquaresSolverFactory
  {
    private LeastSquaresSolverFactory() { }
    public static ILeastSquaresSolver GetSolver(LeastSquaresSolvers solverType)
    {
      ILeastSquaresSolver solver = null;
      switch (solverType) {
        case LeastSquaresSolvers.PLS:
          solver = new PlsSolver();
          break;
        case LeastSquaresSolvers.NNLS:
          solver = new NnlsSolver();
          break;
        case LeastSquaresSolvers.MathNet_Nnls:
          solver = new MathNetNnlsSolver();
          break;
      }

      return solver;
    }
  }
}
