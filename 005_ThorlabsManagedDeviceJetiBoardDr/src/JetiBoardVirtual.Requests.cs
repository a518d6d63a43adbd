/*
 * Reads and writes board parameters, the shutter and the electronics temperature by building a
 * command string with the command factory and sending it through ExecuteCommandAsync. The factory
 * also hands back a response type through its out parameter, and that type travels with the
 * command so the answer is read the way the request expects. Reading requests pass true to the
 * factory and setting requests pass false. Readers return the number, text or confirmation of the
 * answer, and setters report false when no answer comes back.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Threading.Tasks;
using Thorlabs.ManagedDevice.JetiBoardDriver.API;

namespace Thorlabs.ManagedDevice.JetiBoardDriver
{
    /// <summary>
    /// Parameter, shutter and temperature requests of the virtual board. Each request is built by
    /// the command factory and answered by ExecuteCommandAsync like every other virtual command.
    /// </summary>
    public sealed partial class JetiBoardVirtual
    {
        public async Task<float> GetParameterAsFloatValueAsync(CancellationToken cancellationToken, ParameterCommand param)
        {
            // No sub-command and no arguments are sent, and the numeric part of the answer is the
            // result.
            string command = _api.GenerateCommand(out ResponseType type, param, ParameterSubCommand.None, true, null);
            IResponseFirmware response = await ExecuteCommandAsync(command, type, cancellationToken);
            return response.NumberFromResponse;
        }

        public async Task<string> GetParameterAsStringAsync(CancellationToken cancellationToken, ParameterCommand param, ParameterSubCommand sub = ParameterSubCommand.None, string[]? args = null)
        {
            string command = _api.GenerateCommand(out ResponseType type, param, sub, true, args);
            IResponseFirmware response = await ExecuteCommandAsync(command, type, cancellationToken);
            return response.Response;
        }

        public async Task<KeyValuePair<string, bool>> GetEthernetParameterAsync(CancellationToken cancellationToken, ParameterSubCommand sub)
        {
            string reply = await GetParameterAsStringAsync(cancellationToken, ParameterCommand.ETH, sub);
            // The reply text is paired with a flag that is always false here.
            return new KeyValuePair<string, bool>(reply, false);
        }

        /// <summary>
        /// The order is formatted with the invariant culture, so the digits never take a local
        /// number form.
        /// </summary>
        public async Task<float> GetWavelengthDispersionCoefficientAsync(CancellationToken cancellationToken, int order)
        {
            // The order is appended to the command name, e.g. "*PARA:FIT3?".
            string command = _api.GenerateCommand(out ResponseType type, ParameterCommand.FIT, ParameterSubCommand.Poly, true, new[] { order.ToString(CultureInfo.InvariantCulture) });
            IResponseFirmware response = await ExecuteCommandAsync(command, type, cancellationToken);
            return response.NumberFromResponse;
        }

        public async Task<bool> SetParameterAsync(CancellationToken cancellationToken, ParameterCommand command, ParameterSubCommand sub = ParameterSubCommand.None, string[]? args = null)
        {
            string request = _api.GenerateCommand(out ResponseType type, command, sub, false, args);
            IResponseFirmware response = await ExecuteCommandAsync(request, type, cancellationToken);
            // A missing response counts as a failed set instead of throwing; otherwise the board's
            // confirmation is the result.
            return (response != null) && response.Confirmation;
        }

        public async Task<float> MeasureTemperatureElectronicsAsync(CancellationToken cancellationToken)
        {
            string command = _api.GenerateCommand(out ResponseType type, MeasureCommand.TEMPE, false, null);
            IResponseFirmware response = await ExecuteCommandAsync(command, type, cancellationToken);
            return response.NumberFromResponse;
        }

        public async Task<bool> GetShutterPositionAsync(CancellationToken cancellationToken)
        {
            // The motor query reports the shutter position through its confirmation flag.
            string command = _api.GenerateCommand(out ResponseType type, ControlCommand.MOTOR, true, null);
            IResponseFirmware response = await ExecuteCommandAsync(command, type, cancellationToken);
            return response.Confirmation;
        }

        public async Task<bool> SetShutterPositionAsync(bool open, CancellationToken cancellationToken)
        {
            // Open becomes the argument "1" and closed becomes "0"; a missing response gives
            // false, as in SetParameterAsync.
            string command = _api.GenerateCommand(out ResponseType type, ControlCommand.MOTOR, false, new[] { open ? "1" : "0" });
            IResponseFirmware response = await ExecuteCommandAsync(command, type, cancellationToken);
            return (response != null) && response.Confirmation;
        }
    }
}
