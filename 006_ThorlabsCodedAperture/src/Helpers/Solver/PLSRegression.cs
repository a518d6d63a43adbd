using System;

namespace Thorlabs.CodedAperture.Helpers.Solver
{
  /// <summary>
  /// A PLS solver which regressing dependent variable Y on sample independent variable X to achieve
  /// a target goal of solving B (in @(Y = XB + E)).
  /// </summary>
  public class PLSRegression
  {
    GeneralMatrix _XLoadings;
    GeneralMatrix _YLoadings;
    GeneralMatrix _XScores;
    GeneralMatrix _YScores;
    GeneralMatrix _beta;

    GeneralMatrix _Weights;


    /// <summary>
    /// A numeric matrix of X loadings
    /// </summary>
    public GeneralMatrix XLoadings
    {
      get {
        return _XLoadings.Copy();
      }
      private set {
        _XLoadings = value;
      }
    }
    /// <summary>
    /// A numeric matrix of Y loadings
    /// </summary>
    public GeneralMatrix YLoadings
    {
      get {
        return _YLoadings.Copy();
      }
      private set {
        _YLoadings = value;
      }
    }
    /// <summary>
    /// A numeric matrix of X scores
    /// </summary>
    public GeneralMatrix XScores
    {
      get {
        return _XScores.Copy();
      }
      set {
        _XScores = value;
      }
    }
    /// <summary>
    /// A numeric matrix of Y scores
    /// </summary>
    public GeneralMatrix YScores
    {
      get {
        return _YScores.Copy();
      }
      private set {
        _YScores = value;
      }
    }
    /// <summary>
    /// Return the 'Regression vecotor' (in @(Y = XB + E)) which is the solution vector.
    /// </summary>
    public GeneralMatrix Beta
    {
      get {
        return _beta.Copy();
      }
      set {
        _beta = value;
      }
    }

    #region PLS methods
    /// <summary>
    /// Centres X and Y on their column means, fits SIMPLS, and stores Beta with the intercepts in
    /// row 0 and the slopes after it. The row counts of X and Y must match.
    /// </summary>
    public void PLSRegress(GeneralMatrix X, GeneralMatrix Y)
    {
      if (X.RowDimension != Y.RowDimension) {
        throw new ArgumentException("Incorrect Dimensions");
      }

      // Uses at most rows-1 components, because centring removes one degree of freedom. It cannot
      // use more than the number of columns.
      int ncomp = Math.Min(X.RowDimension - 1, X.ColumnDimension);
      GeneralMatrix XMeans = X.Sum().MultiplyEquals(1.0 / X.RowDimension);
      GeneralMatrix YMeans = Y.Sum().MultiplyEquals(1.0 / Y.RowDimension);

      GeneralMatrix X0 = X.Copy();
      for (int i = 0; i < X0.RowDimension; i++) {
        for (int j = 0; j < X0.ColumnDimension; j++) {
          X0.Array[i][j] = X0.Array[i][j] - XMeans.Array[0][j];
        }
      }

      GeneralMatrix Y0 = Y.Copy();
      for (int i = 0; i < X0.RowDimension; i++) {
        for (int j = 0; j < Y0.ColumnDimension; j++) {
          Y0.Array[i][j] = Y0.Array[i][j] - YMeans.Array[0][j];
        }
      }

      // Results are cleared first, so a failed fit cannot leave stale results from an earlier
      // call.
      _Weights = null;
      XLoadings = null;
      YLoadings = null;
      XScores = null;
      YScores = null;
      Beta = null;

      // The following does the main work of this function,
      // and saves results in properties
      simpls(X0, Y0, ncomp);

      if (_Weights != null) {
        // Slopes are weights times Y loadings transposed. The intercept is YMeans - XMeans*slopes,
        // which maps uncentred X to uncentred Y.
        GeneralMatrix slopes = _Weights.Multiply(YLoadings.Transpose());
        GeneralMatrix intercepts = YMeans.Subtract(XMeans.Multiply(slopes));
        _beta = new GeneralMatrix(slopes.RowDimension + 1, YLoadings.RowDimension);
        _beta.SetMatrix(0, 0, 0, YLoadings.RowDimension - 1, intercepts);
        _beta.SetMatrix(1, slopes.RowDimension, 0, YLoadings.RowDimension - 1, slopes);
      }
    }

    /// <summary>
    /// Fit PLSR model using SIMPLS algorithm (de Jong, 1993). SIMPLS algorithm is
    /// described in S. de Jong, SIMPLS:an alternative approach to partial least squares
    /// regression, Chemometrics and Intelligent Laboratory Systems, 18(1993) 251-256
    /// </summary>
    private void simpls(GeneralMatrix X0, GeneralMatrix Y0, int nComp)
    {
      GeneralMatrix XLoadings = new GeneralMatrix(X0.ColumnDimension, nComp, 0);
      GeneralMatrix YLoadings = new GeneralMatrix(Y0.ColumnDimension, nComp, 0);
      GeneralMatrix XScores = new GeneralMatrix(X0.RowDimension, nComp, 0);
      GeneralMatrix YScores = new GeneralMatrix(X0.RowDimension, nComp, 0);
      GeneralMatrix Weights = new GeneralMatrix(X0.ColumnDimension, nComp, 0);
      GeneralMatrix V = new GeneralMatrix(X0.ColumnDimension, nComp, 0);

      GeneralMatrix Cov = X0.Transpose().Multiply(Y0);
      for (int i = 0; i < nComp; i++) {
        // Initial weight vector is SVD of Cov = X0'*Y0 (X0'Y0 when Y0 is a single vector),
        // or the first eigenvector of Cov'*Cov.
        SingularValueDecomposition svd = new SingularValueDecomposition(Cov);
        GeneralMatrix BaseWeights = new GeneralMatrix(new double[][] { svd.GetU().GetColumn(0) }).Transpose();
        GeneralMatrix BaseYLoadings = new GeneralMatrix(new double[][] { svd.GetV().GetColumn(0) }).Transpose();
        GeneralMatrix BaseDiag = new GeneralMatrix(1, 1, svd.S.Array[0][0]);

        // Inital X score vector
        GeneralMatrix t = X0.Multiply(BaseWeights);
        double norm_t = SingularValueDecomposition.Norm2(t); // == sqrt(t'*t)
        // t is scaled to unit length, so the loadings below come out in the units of t.
        t.MultiplyEquals(1.0 / norm_t);

        GeneralMatrix p = X0.Transpose().Multiply(t); // Not yet final X loadings

        for (int j = 0; j < XLoadings.RowDimension; j++) {
          XLoadings.Array[j][i] = p.Array[j][0];
        }

        // Part of initial Y loadings, and inital unscaled Y score vector
        GeneralMatrix q = BaseYLoadings.MultiplyEquals(BaseDiag.Array[0][0]).MultiplyEquals(1.0 / norm_t);
        for (int j = 0; j < YLoadings.RowDimension; j++) {
          YLoadings.Array[j][i] = q.Array[j][0];
        }

        for (int j = 0; j < XScores.RowDimension; j++) {
          XScores.Array[j][i] = t.Array[j][0];
        }

        GeneralMatrix u = Y0.Multiply(q); // These are Y scores, not including diagonalization
        for (int j = 0; j < YScores.RowDimension; j++) {
          YScores.Array[j][i] = u.Array[j][0];
        }

        // Weights, extracted from SVD
        p = BaseWeights.ArrayRightDivide(new GeneralMatrix(BaseWeights.ColumnDimension, BaseWeights.RowDimension, norm_t).Transpose());
        for (int j = 0; j < Weights.RowDimension; j++) {
          Weights.Array[j][i] = p.Array[j][0];
        }

        GeneralMatrix w = XLoadings.GetMatrix(0, XLoadings.RowDimension - 1, i, i);
        // Gram-Schmidt runs twice against earlier basis vectors to regain orthogonality lost to
        // rounding.
        for (int j = 1; j <= 2; j++) {
          for (int a = 0; a < i; a++) {
            GeneralMatrix vv = V.GetMatrix(0, V.RowDimension - 1, a, a);
            GeneralMatrix tmp = vv.Multiply_Scalar(vv.Transpose().Multiply(w).Array[0][0]);
            w = w.Subtract(tmp);
          }
        }
        double norm_w = SingularValueDecomposition.Norm2(w);
        w = w.ArrayRightDivide(new GeneralMatrix(w.RowDimension, w.ColumnDimension, norm_w));
        V.SetMatrix(0, V.RowDimension - 1, i, i, w);

        // Deflate Cov, i.e. project onto the orthogonal complement
        Cov = Cov.Subtract(w.Multiply(w.Transpose().Multiply(Cov)));

        // ..and the rest of the w's
        GeneralMatrix VV2 = V.GetMatrix(0, V.RowDimension - 1, 0, i);
        Cov = Cov.Subtract(VV2.Multiply(VV2.Transpose().Multiply(Cov)));
      }

      // Unscaled Y loadings..
      for (int i = 0; i < nComp; i++) {
        GeneralMatrix u = YScores.GetMatrix(0, YScores.RowDimension - 1, i, i);
        // Y scores are made orthogonal to the earlier X scores, again with two passes.
        for (int j = 1; j <= 2; j++) {
          for (int a = 0; a < i; a++) {
            GeneralMatrix vv = XScores.GetMatrix(0, XScores.RowDimension - 1, a, a);
            u = u.Subtract(vv.Multiply_Scalar(vv.Transpose().Multiply(u).Array[0][0]));
          }
        }
        for (int j = 0; j < YScores.RowDimension; j++) {
          YScores.Array[j][i] = u.Array[j][0];
        }
      }

      this.XScores = XScores;
      this.YScores = YScores;
      this.XLoadings = XLoadings;
      this.YLoadings = YLoadings;
      _Weights = Weights;
    }
    #endregion
  }
}
