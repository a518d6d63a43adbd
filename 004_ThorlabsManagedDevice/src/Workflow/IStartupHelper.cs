/*
 * Contract for the owner of the device managers: registering and unregistering them, plain and
 * cancellable start and stop, a discovery run, and a settable USB event tracker, with
 * RegisteredManagers as a read-only view.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Thorlabs.ManagedDevice.Connect;

namespace Thorlabs.ManagedDevice.Workflow
{
    public interface IStartupHelper : IDisposable
    {
        IReadOnlyCollection<IConnectDevices> RegisteredManagers { get; }

        bool Initialize();

        bool Stop();

        Task StartAsync(CancellationToken cancellationToken);

        Task StopAsync(CancellationToken cancellationToken);

        ITrackUSBEvents TrackUSB { get; set; }

        bool RegisterConnectionManager(IConnectDevices manager);

        bool UnRegisterConnectionManager(IConnectDevices manager);

        Task<bool> RunDeviceDiscoveryWorkflowAsync(CancellationToken cancellationToken);
    }
}
