/*
 * Mixture holds one fit result: the SNR, the BIC change and the MSE, plus a list of per-component
 * coefficients keyed by GUID. InitializeMixture must run before AddComponent, which throws while
 * the list is null. Components rebuilds a GUID-to-coefficient dictionary on every read.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Thorlabs.CodedAperture.Helpers.Solver
{
  public class Mixture
  {
    readonly double _snr;
    readonly double _actualMinBICChange;

    private List<MixtureComponent> _components;

    public Dictionary<Guid, double> Components
    {
      get {
        if (_components == null) {
          return null;
        }

        // ToDictionary throws if two components share a GUID.
        return _components.ToDictionary(component => component.GUID, component => component.SolutionCoefficient);
      }
    }
    public double SNR { get { return _snr; } }
    public double ActualMinBICChange { get { return _actualMinBICChange; } }
    public double MSE { get; private set; }

    public Mixture(double snr, double actualMinBICChange)
    {
      _snr = snr;
      _actualMinBICChange = actualMinBICChange;
    }

    public void InitializeMixture(double mse)
    {
      MSE = mse;
      _components = new List<MixtureComponent>();
    }
    public void AddComponent(double solution, double changeInBic, Guid guid)
    {
      if (_components == null) {
        throw new NullReferenceException("Mixture have not been initialized.");
      }
      _components.Add(new MixtureComponent(solution, changeInBic, guid));
    }

    /// <summary>
    /// A norm of 0 means "use the sum of the coefficients", so coefficients 2 and 6 become 0.25 and
    /// 0.75. A non-positive norm, including a non-positive sum, returns false and leaves the
    /// coefficients unchanged. An empty or uninitialised mixture also returns false.
    /// </summary>
    public bool NormalizeMixturePercentages(double norm = 0)
    {
      if (Components == null || Components.Count == 0) {
        return false;
      }
      if (norm == 0) norm = Components.Values.Sum();

      if (norm > 0) {
        // SolutionCoefficient has a private setter, so each component is rebuilt with its scaled
        // value.
        _components = _components.Select(x => new MixtureComponent(x.SolutionCoefficient / norm, x.ChangeInBIC, x.GUID)).ToList();
        return true;
      }
      return false;
    }

    class MixtureComponent
    {
      public double SolutionCoefficient { get; private set; }
      public double ChangeInBIC { get; set; }
      public Guid GUID { get; set; }

      public MixtureComponent(double solution, double changeInBic, Guid guid)
      {
        SolutionCoefficient = solution;
        this.ChangeInBIC = changeInBic;
        this.GUID = guid;
      }
    }
  }
}
