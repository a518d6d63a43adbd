using System;
using System.Linq;
using static System.Math;

namespace Thorlabs.CodedAperture.Helpers.Solver
{
  /// <summary>
  /// Non-negative least squares using Householder and Givens transforms. Each row of a is one
  /// variable and each column is one sample.
  /// </summary>
  public class NNLS
  {
    public NNLS()
    {
    }

    /// <summary>
    /// Solves min |a'x - b| with x &gt;= 0. b must have one entry per column of a, and x gets one
    /// entry per row. Returns 1 on success, 2 on bad input, and 3 when the iteration limit is hit.
    /// Both a and b are overwritten.
    /// </summary>
    public int nnls(float[,] a, float[] b, out float[] x)
    {
      int ret = 1;
      x = null;

      // validation of given matrix samples
      if (a == null || b == null) {
        return 2;
      }
      int m = a.GetLength(0);
      int n = a.GetLength(1);
      int mb = b.GetLength(0);
      if (n <= 0 || m <= 0 || mb != n) {
        return (2);
      }

      x = new float[m];
      var w = new float[m];
      var indx = new int[m];
      int izmax = 0, ip = 0, l = 0, k = 0, ii = 0, iz = 0, jj = 0;
      float[] stemp = new float[n];
      float[] ztemp = new float[n];
      float[] row = null, row2 = null;
      float cterm = 0, sterm = 0, temp = 0, up = 0;
      int iter = 0;
      // Limits the inner loop to 3 passes per variable so a degenerate problem cannot loop
      // forever.
      int itmax = 3 * m;

      // initialize the arrays indx[] and x[]
      for (k = 0; k < m; ++k) {
        x[k] = 0.0f;
        indx[k] = k;
      }
      // indx[0..iz1) holds the variables in the positive set P, and indx[iz1..iz2) the variables
      // still held at zero (set Z).
      int iz2 = m;
      int iz1 = 0;
      int itemp = -1;
      int npp1 = 0;
      bool terminate = false;

      // quit if all coefficients are already in the solution or if there is no temporary dimension left
      while (iz1 < iz2 && itemp < n) {
        float wmax, asave, unorm;
        int icv;

        // compute components of the dual (negative gradient) vector w
        for (iz = iz1; iz < iz2; ++iz) {
          ip = indx[iz];
          w[ip] = 0;

          // The dual is computed only over columns from npp1 on, because earlier columns have
          // already been triangularized for the variables in P.
          for (int col = npp1; col < n; ++col) {
            w[ip] += a[ip, col] * b[col];
          }
        }

        while (true) {
          // find largest pos components of dual vector
          wmax = 0;
          for (iz = iz1; iz < iz2; ++iz) {
            ip = indx[iz];
            if (w[ip] > wmax) {
              wmax = w[ip];
              izmax = iz;
            }
          }

          // if wmax <= 0. go to termination. this indicates satisfaction of the kuhn -
          // tucker conditions.
          if (wmax <= 0f) {
            terminate = true;
            break;
          }
          iz = izmax;
          ip = indx[iz];
          asave = a[ip, npp1];

          // build the householder transformation for row ip
          row = ArrayRowToVector(a, ip);
          h12(1, npp1, npp1 + 1, n, row, ref up, stemp, 1, 1, 0);
          VectorToArrayRow(row, a, ip);

          unorm = 0;
          if (itemp >= 0) {
            for (k = 0; k <= itemp; ++k) {
              unorm += Square(a[ip, k]);
            }
          }
          unorm = (float)Sqrt(unorm);

          // In float arithmetic this is true only when the new pivot is not negligible next to the
          // norm of the row's earlier entries, which rejects nearly dependent columns.
          if (unorm + Abs(a[ip, npp1]) * 0.01f - unorm > 0f) {
            // column is sufficiently independent. compute the candidate right hand side
            for (int col = 0; col < n; ++col) {
              ztemp[col] = b[col];
            }
            row = ArrayRowToVector(a, ip);
            h12(2, npp1, npp1 + 1, n, row, ref up, ztemp, 1, 1, 1);
            VectorToArrayRow(row, a, ip);

            // A variable enters only if its tentative value is positive. Otherwise its dual is
            // zeroed and the next largest is tried.
            if (ztemp[npp1] / a[ip, npp1] > 0f) {
              break;
            }
          }

          // reject the column as a candidate to be entered and continue the
          // basic procedure.
          a[ip, npp1] = asave;
          w[ip] = 0f;
        }
        if (terminate) {
          break;
        }

        // the transformed right hand side is stored in the vector b.
        for (int col = 0; col < n; ++col) {
          b[col] = ztemp[col];
        }

        // move index ip from set z to set p
        indx[iz] = indx[iz1];
        indx[iz1] = ip;
        ++iz1;
        itemp = npp1;
        ++npp1;
        icv = n;

        // apply the same transformation on the remaining rows
        if (iz1 < iz2) {
          for (int jz = iz1; jz < iz2; ++jz) {
            l = indx[jz];
            row = ArrayRowToVector(a, ip);
            row2 = ArrayRowToVector(a, l);
            h12(2, itemp, npp1, n, row, ref up, row2, 1, icv, 1);
            VectorToArrayRow(row, a, ip);
            VectorToArrayRow(row2, a, l);
          }
        }

        // Entries beyond the pivot are zero after the reflection, so they are cleared explicitly.
        if (itemp != n) {
          for (k = npp1; k < n; ++k) {
            a[ip, k] = 0.0f;
          }
        }
        w[ip] = 0.0f;

        // solve the triangular system, store the result temporarily in ztemp
        SolveTriangular(ztemp, a, itemp, indx);

        while (++iter <= itmax) {
          // the constrained solution at the current iteration has at least one negative
          // component. choose the variable to leave the basis
          float alpha = 2.0f;
          for (int jz = 0; jz <= itemp; ++jz) {
            jj = indx[jz];
            if (ztemp[jz] <= 0f) {
              float t = -x[jj] / (ztemp[jz] - x[jj]);
              if (alpha > t) {
                alpha = t;
                l = jz;
              }
            }
          }

          // if the solution is all positive, accept it and repeat the main loop
          if (alpha == 2.0f) {
            break;
          }

          for (int jz = 0; jz <= itemp; ++jz) {
            jj = indx[jz];
            // Moves x toward the new solution only as far as keeps every component non-negative.
            // The component that limited the step reaches zero.
            x[jj] += alpha * (ztemp[jz] - x[jj]);
          }

          k = indx[l];
          bool removeMore = true;
          while (removeMore) {
            x[k] = 0f;

            if (l != itemp) {
              ++l;
              for (ip = l; ip <= itemp; ++ip) {
                ii = indx[ip];
                indx[ip - 1] = ii;
                // A Givens rotation restores the triangular form after a column is removed from P.
                g1(a[ii, ip - 1], a[ii, ip], out cterm, out sterm, out a[ii, ip - 1]);
                a[ii, ip] = 0f;

                // apply transform to columns of matrix
                for (jj = 0; jj < m; ++jj) {
                  if (jj != ii) {
                    temp = a[jj, ip - 1];
                    a[jj, ip - 1] = cterm * temp + sterm * a[jj, ip];
                    a[jj, ip] = -sterm * temp + cterm * a[jj, ip];
                  }
                }

                // apply transform to vector b
                temp = b[ip - 1];
                b[ip - 1] = cterm * temp + sterm * b[ip];
                b[ip] = -sterm * temp + cterm * b[ip];
              }
            }

            npp1 = itemp;
            --itemp;
            --iz1;
            indx[iz1] = k;

            // see if the remaining coefficients are feasible
            removeMore = false;
            // Every variable in P that has become non-positive is moved back to Z before the
            // system is solved again.
            for (l = 0; l <= itemp; ++l) {
              k = indx[l];
              if (x[k] <= 0f) {
                removeMore = true;
                break;
              }
            }
          }

          // repeat the computation of b.
          for (int col = 0; col < n; ++col) {
            ztemp[col] = b[col];
          }
          SolveTriangular(ztemp, a, itemp, indx);
        }

        // Copies the positive solution into x only if the loop ended without hitting the limit.
        if (iter <= itmax) {
          for (int jz = 0; jz <= itemp; ++jz) {
            k = indx[jz];
            x[k] = ztemp[jz];
          }
        }
      }

      // if the iteration count is exceeded, exit with error return.
      if (iter > itmax) {
        ret = 3;
      }

      return ret;
    }

    public float[] ArrayRowToVector(float[,] a, int j)
    {
      int m = a.GetLength(1);
      float[] vector = new float[m];
      for (int i = 0; i < m; i++) {
        vector[i] = a[j, i];
      }

      return vector;
    }
    public void VectorToArrayRow(float[] vector, float[,] a, int j)
    {
      int m = a.GetLength(1);
      for (int i = 0; i < m; i++) {
        a[j, i] = vector[i];
      }
    }
    public float[] ArrayColToVector(float[,] a, int j)
    {
      int m = a.GetLength(0);
      float[] vector = new float[m];
      for (int i = 0; i < m; i++) {
        vector[i] = a[i, j];
      }

      return vector;
    }
    public void VectorToArrayCol(float[] vector, float[,] a, int j)
    {
      int m = a.GetLength(0);
      for (int i = 0; i < m; i++) {
        a[i, j] = vector[i];
      }
    }
    private float Square(float x)
    {
      return x * x;
    }

    /// <summary>
    /// Back-substitution on the triangular system, in place in zz. indx selects the row of a that
    /// holds each pivot.
    /// </summary>
    private void SolveTriangular(float[] zz, float[,] a, int nsetp, int[] indx)
    {
      int j;
      int ii = 0;
      int l = 0;

      ii = 0;
      for (int k = 0; k <= nsetp; ++k) {
        l = nsetp - k;
        if (k != 0) {
          for (j = 0; j <= l; ++j) {
            zz[j] -= a[ii, j] * zz[l + 1];
          }
        }

        ii = indx[l];
        zz[l] /= a[ii, l];
      }
    }

    /// <summary>
    /// Returns |a| with the sign of b, where a zero b counts as positive.
    /// </summary>
    private float d_sign(float a, float b)
    {
      float x;
      x = a >= 0 ? a : -a;
      return b >= 0 ? x : -x;
    }

    /// <summary>
    /// Givens rotation with cterm*a + sterm*b = sig = sqrt(a^2 + b^2). Dividing by the larger
    /// magnitude avoids overflow when squaring. When both inputs are 0, it returns cterm 0, sterm 1
    /// and sig 0.
    /// </summary>
    private void g1(float a, float b, out float cterm, out float sterm, out float sig)
    {
      float xr, yr;
      // COMPUTE ORTHOGONAL ROTATION MATRIX..
      // COMPUTE SIG = SQRT(A**2 + B**2)
      sig = 0;
      cterm = 0;
      sterm = 1;
      if (Abs(a) > Abs(b)) {
        xr = b / a;
        yr = (float)Sqrt(xr * xr + 1);
        cterm = d_sign(1 / yr, a);
        sterm = cterm * xr;
        sig = Abs(a) * yr;
        return;
      }
      if (b != 0.0) {
        xr = a / b;
        yr = (float)Sqrt(xr * xr + 1);
        sterm = d_sign(1 / yr, b);
        cterm = sterm * xr;
        sig = Abs(b) * yr;
        return;
      }
    }

    /// <summary>
    /// Mode 1 builds a Householder reflection from u and applies it. Mode 2 applies an already
    /// built one. ice is the element stride and icv the vector stride in c. ncv vectors are
    /// transformed.
    /// </summary>
    private void h12(int mode, int lpivot, int L1, int m, float[] u, ref float up, float[] c, int ice, int icv, int ncv)
    {
      float cl;

      if (0 > lpivot || lpivot >= L1 || L1 > m) {
        return;
      }
      cl = Abs(u[lpivot]);
      if (mode != 2) {
        // SET UP THE PIVOT ELEMENT AND COMPUTE THE PIVOT VALU..
        for (int j = L1; j < m; ++j) {
          cl = Max(Abs(u[j]), cl);
        }
        if (cl <= 0.0) {
          return;
        }
        float xr = 1.0f / cl;
        float sm = Square(u[lpivot] * xr);

        // COMPUTE THE NORMALIZING CONSTANT
        for (int j = L1; j < m; ++j) {
          sm += Square(u[j] * xr);
        }

        cl *= (float)Sqrt(sm);
        if (u[lpivot] > (float)(0.0)) {
          cl = -cl;
        }
        up = u[lpivot] - cl;
        u[lpivot] = cl;
      }
      else {
        // APPLY TRANSFORMATIONS I + U * TRANSPOSE(U) * B / BETA TO C, WHERE B = UP,
        // U(1), ..., U(LPIVOT - 1) OCCUPY U - ARRAY(ON EXIT) AND
        // U(LPIVOT) = U(LPIVOT)(ON ENTRY). WE ASSUME U(LPIVOT) * UP ARE LESS
        // THAN 0. THIS IS ASSURED IF UP HAS BEEN COMPUTED USING
        // h12(1, lpivot, L1, m, u, cl, ...)
        if (cl <= 0.0) {
          return;
        }
      }
      if (ncv <= 0) {
        return;
      }
      //  COMPUTE URB(TRANSPOSE) * C / BETA..
      var b = up * u[lpivot];
      //  UP * U(LPIVOT) MUST BE LESS THAN 0 IN TO CONTINUE. THIS WOULD BE AN
      //  ERROR W/O IT
      if (b >= 0.0) {
        return;
      }

      b = 1.0f / b;
      int i2 = 1 - icv + ice * (lpivot - 1);
      var incr = ice * (L1 - lpivot);
      for (int j = 0; j < ncv; ++j) {
        i2 += icv;
        var i3 = i2 + incr;
        var i4 = i3;
        var sm = c[i2] * up;

        for (int i = L1; i < m; ++i) {
          sm += c[i3] * u[i];
          i3 += ice;
        }

        if (sm == 0.0) {
          continue;
        }

        sm *= b;
        c[i2] += sm * up;
        for (int i = L1; i < m; ++i) {
          c[i4] += sm * u[i];
          i4 += ice;
        }
      }
    }
  }
}
