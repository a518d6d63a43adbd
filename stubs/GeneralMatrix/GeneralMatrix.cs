// Replacement for the JAMA-style GeneralMatrix that the coded-aperture solvers call (no package
// serves it). Only the members those callers use; products and decompositions are computed by
// MathNet.Numerics. Elements are kept in Array (row-major jagged array), which callers write to.
using System;
using MathNet.Numerics.LinearAlgebra;

namespace Thorlabs.CodedAperture.Helpers.Solver
{
  public class GeneralMatrix
  {
    public GeneralMatrix(int m, int n)
      : this(m, n, 0.0)
    {
    }

    public GeneralMatrix(int m, int n, double s)
    {
      Array = new double[m][];
      for (int i = 0; i < m; i++) {
        Array[i] = new double[n];
        if (s != 0.0) {
          for (int j = 0; j < n; j++) Array[i][j] = s;
        }
      }
    }

    /// <summary>Wraps the given rows without copying; all rows must have the same length.</summary>
    public GeneralMatrix(double[][] A)
    {
      for (int i = 1; i < A.Length; i++) {
        if (A[i].Length != A[0].Length) throw new ArgumentException("All rows must have the same length.");
      }
      Array = A;
    }

    public double[][] Array { get; }

    public int RowDimension => Array.Length;

    public int ColumnDimension => Array.Length == 0 ? 0 : Array[0].Length;

    internal Matrix<double> ToMathNet() => Matrix<double>.Build.DenseOfRowArrays(Array);

    internal static GeneralMatrix FromMathNet(Matrix<double> m) => new GeneralMatrix(m.ToRowArrays());

    public GeneralMatrix Copy() => FromMathNet(ToMathNet());

    public GeneralMatrix Transpose() => FromMathNet(ToMathNet().Transpose());

    public GeneralMatrix Multiply(GeneralMatrix B)
    {
      if (B.RowDimension != ColumnDimension) throw new ArgumentException("Matrix inner dimensions must agree.");
      return FromMathNet(ToMathNet() * B.ToMathNet());
    }

    /// <summary>Returns a new matrix s*A.</summary>
    public GeneralMatrix Multiply_Scalar(double s) => FromMathNet(ToMathNet() * s);

    /// <summary>Multiplies in place by s and returns this matrix.</summary>
    public GeneralMatrix MultiplyEquals(double s)
    {
      foreach (double[] row in Array) {
        for (int j = 0; j < row.Length; j++) row[j] *= s;
      }
      return this;
    }

    public GeneralMatrix Subtract(GeneralMatrix B)
    {
      CheckDimensions(B);
      return FromMathNet(ToMathNet() - B.ToMathNet());
    }

    /// <summary>Element-by-element right division, A./B.</summary>
    public GeneralMatrix ArrayRightDivide(GeneralMatrix B)
    {
      CheckDimensions(B);
      return FromMathNet(ToMathNet().PointwiseDivide(B.ToMathNet()));
    }

    /// <summary>Column sums as a 1-by-n matrix.</summary>
    public GeneralMatrix Sum() => FromMathNet(Matrix<double>.Build.DenseOfRowVectors(ToMathNet().ColumnSums()));

    public double[] GetColumn(int j) => ToMathNet().Column(j).ToArray();

    /// <summary>Submatrix A(i0:i1, j0:j1), bounds inclusive.</summary>
    public GeneralMatrix GetMatrix(int i0, int i1, int j0, int j1)
      => FromMathNet(ToMathNet().SubMatrix(i0, i1 - i0 + 1, j0, j1 - j0 + 1));

    /// <summary>Sets A(i0:i1, j0:j1) = X, bounds inclusive.</summary>
    public void SetMatrix(int i0, int i1, int j0, int j1, GeneralMatrix X)
    {
      if (X.RowDimension != i1 - i0 + 1 || X.ColumnDimension != j1 - j0 + 1) throw new ArgumentException("Submatrix dimensions must agree.");
      for (int i = i0; i <= i1; i++) {
        for (int j = j0; j <= j1; j++) Array[i][j] = X.Array[i - i0][j - j0];
      }
    }

    private void CheckDimensions(GeneralMatrix B)
    {
      if (B.RowDimension != RowDimension || B.ColumnDimension != ColumnDimension) throw new ArgumentException("Matrix dimensions must agree.");
    }
  }

  /// <summary>Singular value decomposition A = U*S*V', computed by MathNet.Numerics.</summary>
  public class SingularValueDecomposition
  {
    private readonly MathNet.Numerics.LinearAlgebra.Factorization.Svd<double> _svd;

    public SingularValueDecomposition(GeneralMatrix Arg)
    {
      _svd = Arg.ToMathNet().Svd(true);
    }

    public GeneralMatrix GetU() => GeneralMatrix.FromMathNet(_svd.U);

    public GeneralMatrix GetV() => GeneralMatrix.FromMathNet(_svd.VT.Transpose());

    /// <summary>Diagonal matrix of the singular values, largest first.</summary>
    public GeneralMatrix S => GeneralMatrix.FromMathNet(Matrix<double>.Build.DenseOfDiagonalVector(_svd.S));

    /// <summary>Two-norm of a matrix: its largest singular value.</summary>
    public static double Norm2(GeneralMatrix A) => A.ToMathNet().L2Norm();
  }

  public static class Matrix
  {
    /// <summary>Frobenius (Euclidean) norm of a vector.</summary>
    public static double VectorNorm_Frobenius(double[] v) => Vector<double>.Build.DenseOfArray(v).L2Norm();
  }
}
