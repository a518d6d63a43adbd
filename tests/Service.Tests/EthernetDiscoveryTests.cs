/*
 * Plays the network side of Ethernet discovery on loopback. A UDP socket on port 2362 catches each
 * datagram DmEthernetPort sends and answers it with a reply shorter than the prefix, followed by a
 * valid one. The test then checks that the short reply does not stop the valid device's address
 * from reaching the result.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging.Abstractions;
using Thorlabs.ManagedDevice.EthernetPortDriver.Connect;
using Xunit;

namespace Service.Tests;

/// <summary>
/// Answers the Ethernet discovery datagrams sent to this machine, as devices on the network do.
/// </summary>
public class EthernetDiscoveryTests
{
    [Fact]
    public void GetDevicesList_SkipsAReplyShorterThanThePrefix_AndKeepsTheDevicesFound()
    {
        Environment.SetEnvironmentVariable(DmEthernetPort.DiscoveryAddressVariable, "127.0.0.1");
        using var network = new UdpClient(new IPEndPoint(IPAddress.Loopback, 2362));
        // The 100 ms timeout lets the loop keep checking whether discovery has finished instead of
        // blocking on Receive forever.
        network.Client.ReceiveTimeout = 100;
        Task<List<string>> found = Task.Run(() =>
        {
            using var ports = new DmEthernetPort(NullLogger.Instance);
            return ports.GetDevicesList();
        });
        while (!found.IsCompleted)
        {
            IPEndPoint? sender = null;
            try { network.Receive(ref sender); }
            catch (SocketException) { continue; }
            foreach (string reply in new[] { "OK", "JETI spectrometer" })
                network.Send(Encoding.ASCII.GetBytes(reply), reply.Length, sender);
        }

        Assert.Contains("127.0.0.1", found.Result);
    }
}
