/*
 * Greedy forward selection of library fingerprints that together explain an unknown spectrum.
 * Fingerprints are stored by GUID. In each round, FindComponents fits every unused fingerprint
 * together with those already chosen, using non-negative least squares, and keeps the one with the
 * lowest BIC. A candidate is accepted only if it lowers BIC by at least a threshold derived from
 * the spectrum's SNR. The search stops at maxComponents or at the first rejected round, and the
 * mixture is filled only if the final mean squared residual is below ImprovementThreshold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Thorlabs.SharedUtils.TraceLog;

namespace Thorlabs.CodedAperture.Helpers.Solver
{
    public class StepWiseLeastSquaresRegression
    {
        #region fields
        /// <summary>
        /// Every value must have SpectrumLength points. Arrays are stored as given and cloned only
        /// when copied into a solver library.
        /// </summary>
        private readonly Dictionary<Guid, double[]> _preppedLibrary;
        private readonly ILogger _logger;
        #endregion

        #region properties
        public Dictionary<Guid, double[]> PreppedLibrary => _preppedLibrary;
        public int SpectrumLength { get; protected set; }
        public double ThresholdT { get; internal set; }
        public double SNRThreshold { get; internal set; }
        public double ImprovementThreshold { get; internal set; }
        public double CalculatedBicCoefficient { get; internal set; }
        public double CalculatedBicConstant { get; internal set; }
        public bool MinBicAsConstant { get; internal set; }
        #endregion

        public StepWiseLeastSquaresRegression(ILogger logger)
        {
            // Defaults used by FindComponents to pick the BIC threshold and to judge the final
            // fit. Only the setters' accessibility limits who can change them.
            ThresholdT = 475;
            SNRThreshold = 15;
            ImprovementThreshold = 0.45;
            CalculatedBicCoefficient = 205.1;
            CalculatedBicConstant = 53.786;
            MinBicAsConstant = false;
            _preppedLibrary = new Dictionary<Guid, double[]>();
            _logger = logger;
        }

        #region methods
        /// <summary>
        /// Returns true when an existing entry was replaced and false when a new one was added.
        /// </summary>
        public bool AddOrUpdateComponent(Guid guid, double[] fingerprint)
        {
            if (_preppedLibrary.ContainsKey(guid))
            {
                _preppedLibrary[guid] = fingerprint;
                return true;
            }

            _preppedLibrary.Add(guid, fingerprint);
            return false;
        }

        public bool RemoveComponent(Guid guid)
        {
            if (_preppedLibrary.ContainsKey(guid))
            {
                _preppedLibrary.Remove(guid);
                return true;
            }

            return false;
        }

        /// <summary>
        /// A null unknown returns null. With maxComponents 0 no round runs, candidateMse stays 1.0,
        /// which is not below the 0.45 default, and an empty mixture is returned.
        /// </summary>
        public virtual Mixture FindComponents(double[] unknown, int maxComponents, double[] substrate = null)
        {
            if (unknown == null) return null;

            var monteCarloBics = new double[maxComponents];
            var snr = SnrDetector.CalculateSNR(unknown);

            // With SNR above SNRThreshold or MinBicAsConstant set, the threshold is ThresholdT;
            // otherwise it is 205.1·ln(snr)+53.786, so snr 5 gives about 383.9. An SNR of 0 gives
            // negative infinity and a negative SNR gives NaN.
            var bicMinConst = 0.0;
            if (MinBicAsConstant) bicMinConst = ThresholdT;
            else
            { // AREA with signal
                if (snr > SNRThreshold) bicMinConst = ThresholdT;
                else bicMinConst = CalculatedBicCoefficient * Math.Log(snr) + CalculatedBicConstant;
            }

            var res = new Mixture(snr, bicMinConst); //best result to return as a Mixture

            var foundGuids = new List<Guid>();

            // If the very first round is rejected, this value is overwritten with 100.0 below, so
            // the final check fails.
            var candidateMse = 1.0; //current MSE obtained by the solution
            var highestCandidateMse = 100.0; //max possible MSE to stop the loop
            double[] candidateCoefficients = null;
            double[] bestPartialCoefficients = null;

            // Starting at MaxValue makes the first round's improvement huge whenever any candidate
            // scored. If none did, candBic is also MaxValue, the improvement is 0, and the empty
            // candidate GUID causes a break.
            var candidatePicreBic = double.MaxValue;

            var solver = LeastSquaresSolverFactory.GetSolver(LeastSquaresSolvers.NNLS);

            if (_logger != null && _logger.IsInitialized)
            {
                _logger.WriteInfoLog(
                    $@"Maximum amount of Components to search {
                            maxComponents
                        } using parameters",
                    $@"  Assessment of SNR in unknown fingerprint of length {
                            SpectrumLength
                        } points: {
                            snr.ToString("G17")
                        };" + Environment.NewLine +
                    $@"  BIC improvement criteria threshold for the next Component: {
                            bicMinConst.ToString("G17")
                        };" + Environment.NewLine +
                    $@"  Maximum limit for final MSE: {
                            ImprovementThreshold.ToString("G17")
                        };"
                );
            }

            for (var i = 0; i < maxComponents; i++)
            {
                // Rows 0..i-1 are the components already chosen, in the order found, and row i is
                // the candidate, so the candidate's coefficient comes last. If a chosen GUID is no
                // longer in the library, the mixture built so far is returned immediately.
                var currLibrary = new double[i + 1][]; // to supply the solver the building library
                var candUid = Guid.Empty; // a candidate guid for the next loop
                double candBic, candidateDeltaPicreBic;
                bool useBic;

                //переписываем имя и значения коэффициентов и MSE лучших компонент для новой библиотеки
                for (var j = 0; j < i; j++)
                    if (_preppedLibrary.TryGetValue(foundGuids[j], out var component)) currLibrary[j] = component.Clone() as double[];
                    else return res;

                candBic = double.MaxValue;
                // Tries every unused entry in dictionary enumeration order. Because the comparison
                // below is strict, a tie keeps the first entry seen.
                foreach (var item in _preppedLibrary)
                    if (foundGuids.Contains(item.Key))
                        continue; // no repeated Guids
                    else
                    {
                        var mse = 0.0;
                        currLibrary[i] = item.Value.Clone() as double[]; //анализируемый компонент в конце
                        if (currLibrary[i].Length != SpectrumLength)
                            throw new IndexOutOfRangeException("Fingerprints of jagged length in the library are not supported");

                        // A null, empty or zero last coefficient means the candidate adds nothing,
                        // and it is skipped without scoring.
                        solver.Solve(currLibrary, unknown.Clone() as double[], out var candcoef);
                        if (candcoef != null &&
                            candcoef.Length > 0 &&
                            candcoef[candcoef.Length - 1] != 0) //zero coefficient for the candidate, do not analyze!
                        {
                            // РАСЧЕТ СУММ КВАДРАТ ОШИБОК
                            // узнаем невязку candUnknown − candX * candS
                            var matX = new GeneralMatrix(currLibrary);
                            // The fingerprints are rows, so transposing gives an N×(i+1) matrix
                            // that multiplies the (i+1)×1 coefficient column to give the fitted
                            // spectrum. The unknown is subtracted from it, and the squared
                            // Frobenius norm of the result is the residual sum of squares: a
                            // residual of [1,-1,2] gives 6, and mse 2 after division.
                            var matK = new GeneralMatrix(new[] { candcoef });
                            var matXS = matX.Transpose().Multiply(matK.Transpose());
                            var matCandUnkn = new GeneralMatrix(new[] { unknown }).Transpose();
                            var residual = matXS.Subtract(matCandUnkn);
                            var residualArr = residual.Transpose().Array[0];    // goes for Candidate mixture: [N x 1] -> [N]
                            mse = Matrix.VectorNorm_Frobenius(residualArr);
                            mse *= mse;

                            // и ее среднее значение (деление на число точек спектра). 
                            if (residualArr.Length != 0)
                            {
                                mse /= residualArr.Length;
                                // BIC = N·ln(RSS/N) + k·ln(N), with k = i+1 components. For N
                                // 1000, RSS 10 and k 1, that is 1000·ln(0.01)+ln(1000) ≈ -4598.3,
                                // and a perfect fit with RSS 0 gives negative infinity.
                                var candBicTest =
                                    (SpectrumLength * (Math.Log(residualArr.Sum(k => Math.Pow(k, 2)) / SpectrumLength))) +
                                                  ((i + 1) * Math.Log(SpectrumLength));

                                if (candBicTest < candBic)
                                {
                                    candidateMse = mse;
                                    candidateCoefficients = candcoef.Clone() as double[];
                                    candUid = item.Key;
                                    candBic = candBicTest;
                                }
                            }
                        }
                    }

                // The BIC of the last accepted mixture minus the best BIC of this round. Positive
                // values mean the added component improved the score.
                candidateDeltaPicreBic = candidatePicreBic - candBic;
                useBic = candidateDeltaPicreBic >= bicMinConst;

                if (_logger != null && _logger.IsInitialized)
                {
                    _logger.WriteInfoLog(
                        $@"Next Component Candidate: {
                                candUid.ToString("B")
                            } - brings MSE to { candidateMse.ToString("G17")}",
                        $@"  Achieved BIC {
                                candBic.ToString("G17")
                            }, improved by {
                                candidateDeltaPicreBic
                            } - {
                                (useBic ? "better than" : "does not exceed")
                            } minimum threshold");
                }

                if (useBic && !candUid.Equals(Guid.Empty) && candidateCoefficients!= null)
                {
                    foundGuids.Add(candUid);
                    // Indices line up with foundGuids because a component is accepted only in
                    // consecutive rounds starting from 0.
                    monteCarloBics[i] = candidateDeltaPicreBic;
                    candidatePicreBic = candBic; //final BIC of the candidate mixture
                    bestPartialCoefficients = candidateCoefficients.Clone() as double[];
                    highestCandidateMse = candidateMse; //final MSE of the candidate mixture and failure control
                }
                else
                {
                    // Reverts to the MSE of the last accepted mixture, because candidateMse may
                    // hold the rejected candidate's value.
                    candidateMse = highestCandidateMse;
                    break;
                }
            }

            var isOK = candidateMse < ImprovementThreshold;

            if (_logger != null && _logger.IsInitialized)
            {
                _logger.WriteInfoLog(
                    $@"Evaluate output Candidate mixture having MSE of {
                            candidateMse
                        }",
                    $@"  Result {
                            (isOK ? "is better than" : "exceeds")
                        } maximum limit");
            }

            // bestPartialCoefficients comes from the last accepted round, so it has one
            // coefficient per found GUID in the same order.
            if (isOK && bestPartialCoefficients!= null)
            {
                res.InitializeMixture(candidateMse);

                for (var i = 0; i < foundGuids.Count; i++)
                    res.AddComponent(bestPartialCoefficients[i], monteCarloBics[i], foundGuids[i]);
            }

            // When the fit fails the limit, the result is returned without InitializeMixture or
            // any components.
            return res;
        }

        #endregion
    }
}
