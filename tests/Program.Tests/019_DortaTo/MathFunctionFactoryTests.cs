/*
 * Builds a sum of a Gaussian and a second-order polynomial from an XML function description. It
 * then checks the sum's values and its x range, checks that serializing the function and reading
 * it back gives the same function, and checks that an unknown type or a missing parameter is
 * refused. Each case parses the shared XML with XElement and passes it to a new
 * MathFunctionFactory.
 */
using System;
using System.Xml.Linq;
using DortaTo;
using Xunit;

namespace Program.Tests.DortaToTests
{
    public class MathFunctionFactoryTests
    {
        private const string GaussianPlusPolynomial = @"
<FunctionDescription Type='Addition'>
  <FunctionDescription Type='Gaussian'>
    <Parameter Name='Amplitude'>10</Parameter>
    <Parameter Name='Sigma'>2</Parameter>
    <Parameter Name='Mean'>5</Parameter>
    <Parameter Name='Baseline'>1</Parameter>
  </FunctionDescription>
  <FunctionDescription Type='Polynomial'>
    <Parameter Name='Order'>2</Parameter>
    <Parameter Name='Coefficient (0 order)'>1</Parameter>
    <Parameter Name='Coefficient (1 order)'>-0.5</Parameter>
    <Parameter Name='Coefficient (2 order)'>0.25</Parameter>
    <Limit Name='XMin'>-100</Limit>
    <Limit Name='XMax'>100</Limit>
  </FunctionDescription>
</FunctionDescription>";

        [Fact]
        public void GaussianPlusPolynomialIsDeserializedAndEvaluated()
        {
            var function = new MathFunctionFactory().DeSerialize(XElement.Parse(GaussianPlusPolynomial));

            foreach (var x in new[] { -3.0, 0.0, 5.0, 7.5 })
            {
                // The Gaussian term is Baseline + Amplitude * exp(-(x - Mean)^2 / (2 Sigma^2)),
                // where 2 * 2^2 = 8, and the polynomial adds 1 - 0.5x + 0.25x^2. At x = 5 the sum
                // is 1 + 10 + 1 - 2.5 + 6.25 = 15.75.
                var expected = 1 + 10 * Math.Exp(-(x - 5) * (x - 5) / 8) + 1 - 0.5 * x + 0.25 * x * x;
                Assert.Equal(expected, function.GetValueAt(x), 9);
            }
            // The sum's x range is the narrowest of its terms'.
            Assert.Equal(100, function.xMax);
        }

        [Fact]
        public void SerializedFunctionReadsBackTheSame()
        {
            var original = new MathFunctionFactory().DeSerialize(XElement.Parse(GaussianPlusPolynomial));
            // Serialize returns an XElement, so its output goes straight back into DeSerialize.
            // The two functions are then compared at a single point to twelve digits.
            var copy = new MathFunctionFactory().DeSerialize(original.Serialize());

            Assert.Equal(original.GetValueAt(2.5), copy.GetValueAt(2.5), 12);
        }

        [Fact]
        public void UnknownTypeAndMissingParameterAreRefused()
        {
            var factory = new MathFunctionFactory();
            // A Type the factory does not know throws ArgumentException, and so does a Gaussian
            // that lacks its Sigma parameter.
            Assert.Throws<ArgumentException>(() => factory.DeSerialize(XElement.Parse("<FunctionDescription Type='Spline'/>")));
            var noSigma = "<FunctionDescription Type='Gaussian'><Parameter Name='Amplitude'>1</Parameter>"
                + "<Parameter Name='Mean'>0</Parameter><Parameter Name='Baseline'>0</Parameter></FunctionDescription>";
            Assert.Throws<ArgumentException>(() => factory.DeSerialize(XElement.Parse(noSigma)));
        }
    }
}
