/*
 * Implements the serial port driver contract without touching any port: Open and Close only flip
 * IsOpen and raise Opened or Closed, which the async variants await through a
 * TaskCompletionSource. Line requests wait a quarter of the timeout, raise TextReceived with "OK"
 * and return it. Binary requests return empty pairs, and writes report success.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Thorlabs.ManagedDevice;
using Thorlabs.ManagedDevice.SerialPortDriver.Connect;

namespace Thorlabs.ManagedDevice.SerialPortDriver
{
public class SerialPortDriverMock : ISerialPortDriver, IManagedDevice, IDisposable
{
    private readonly string _deviceId;
    public string DeviceId 
    {
        get 
        {   
            return _deviceId;
        }
    }

    public string VendorId { get; set; } = string.Empty;
    public string VendorIdCommand 
    {
        get 
        {   
            return "GetMockedVendorId";
        }
    }

    public SupportedMode Mode 
    {
        get 
        {   
            return SupportedMode.Default;
        }
    }

    private bool _isOpen;
    public bool IsOpen 
    { 
        get
        {
            return _isOpen;
        }
    }

    /// <summary>
    /// Always reports offline, even after Open.
    /// </summary>
    public bool IsOffline
    {
        get
        {
            return true;
        }
    }

    /// <summary>
    /// Captured when the instance is created and never updated.
    /// </summary>
    public DateTime OfflineTimestamp { get; private set; } = DateTime.UtcNow;

    public DateTime HandshakingTimestamp { get; private set; } = DateTime.MinValue;

    public SerialPortDriverMock(string deviceId)
    {
        // Null or empty ids are refused, so DeviceId is never empty.
        if (string.IsNullOrEmpty(deviceId))
        {
            throw new SerialPortDriverTracedException("Cannot create device with empty Device ID");
        }
        _deviceId = deviceId;
    }

    public bool IgnoreTimers
    {
        get;
        set;
    }

    #region Operate port
    internal event EventHandler<OpenCloseEventArgs> Opened;

    /// <summary>
    /// Ignores args and always succeeds; Opened is raised synchronously before returning.
    /// </summary>
    public bool Open(string[] args)
    {
          _isOpen = true;
          Opened?.Invoke(this, new OpenCloseEventArgs { Result = _isOpen });
        
        return _isOpen;
    }

    /// <summary>
    /// Subscribes before calling Open because Opened fires inside Open, so by the await the task
    /// already holds true.
    /// </summary>
    public async Task<bool> OpenAsync(string[] args)
    {
      string name = $"{ToString()}.OpenAsync";

      var tcs = new TaskCompletionSource<bool>();
      void handler(object o, OpenCloseEventArgs e)
      {
        if (e.Error != null)
        {
          tcs.TrySetException(e.Error);
        }
        else if (e.Cancelled)
        {
          tcs.TrySetCanceled();
        }
        else
        {
          tcs.TrySetResult(e.Result);
        }
      }

      Opened += handler;
      Open(args);
      bool result = await tcs.Task;
      // Unsubscribes so local handlers do not pile up over repeated calls.
      Opened -= handler;
      return result;
    }

    /// <summary>
    /// Simply echoes the requested mode as the result.
    /// </summary>
    public Task<bool> ControlOnlineModeAsync(bool offlineMode)
    {
        return Task.FromResult(offlineMode);
    }    

    internal event EventHandler<OpenCloseEventArgs> Closed;

    /// <summary>
    /// Returns the new IsOpen value, so it is always false, not a success flag.
    /// </summary>
    public bool Close()
    {
        _isOpen = false;
        Closed?.Invoke(this, new OpenCloseEventArgs { Result = _isOpen });
        return _isOpen;
    }

    /// <summary>
    /// Mirrors OpenAsync and therefore completes with false.
    /// </summary>
    public async Task<bool> CloseAsync()
    {
      string name = $"{ToString()}.CloseAsync";

      var tcs = new TaskCompletionSource<bool>();
      void handler(object o, OpenCloseEventArgs e)
      {
        if (e.Error != null)
        {
          tcs.TrySetException(e.Error);
        }
        else if (e.Cancelled)
        {
          tcs.TrySetCanceled();
        }
        else
        {
          tcs.TrySetResult(e.Result);
        }
      }

      Closed += handler;
      Close();
      bool result = await tcs.Task;
      Closed -= handler;
      return result;
    }

    public SupportedMode SetOperationMode(SupportedMode mode, char lineSplit, string vendorCommand)
    {
        return SupportedMode.Default;
    }

    /// <summary>
    /// The pattern is ignored; the reply is the same fixed line.
    /// </summary>
    public Task<string> RequestDesiredLineAsync(string cmd, string pattern, int timeout_ms, CancellationToken cancellationToken)
    {
        return RequestLineAsync(cmd, timeout_ms, cancellationToken);
    }
    #endregion Operate port
    
    #region Handling data

    public async Task<string> RequestLineAsync(string command, int timeout_ms, CancellationToken cancellationToken)
    {
      string response = "OK";

      // Waits a quarter of the timeout rounded up, e.g. 1000 ms gives 250 ms and 10 ms gives 3 ms;
      // a cancelled token ends the wait with an exception before TextReceived is raised.
      await Task.Delay(TimeSpan.FromMilliseconds((int)Math.Ceiling((decimal)timeout_ms / 4)), cancellationToken);

      TextReceived?.Invoke(this, response);

      return response;
    }

    public async Task<KeyValuePair<ulong, byte[]>> RequestBinaryAsync(string command, int timeout_ms, CancellationToken cancellationToken, SupportedMessageType format)
    {
      // Default pair: key 0 and a null byte array.
      KeyValuePair<ulong, byte[]> buffer = new KeyValuePair<ulong, byte[]>();

      await Task.Delay(0);

      return buffer;
    }    

    public async Task<KeyValuePair<ulong, byte[]>> RequestBinaryWithPayloadAsync(string command, byte[] payload, int timeout_ms, CancellationToken cancellationToken, SupportedMessageType format)
    {
      var buffer = await Task.FromResult(new KeyValuePair<ulong, byte[]>());

      return buffer;
    }

    /// <summary>
    /// Commands are discarded and reported as written.
    /// </summary>
    public async Task<bool> WriteLineAsync(string command, CancellationToken cancellationToken)
    {
      var written = await Task.FromResult(true);

      return written;
    }    

    public async Task<bool> WriteBytesAsync(byte[] command, CancellationToken cancellationToken)
    {
      var written = await Task.FromResult(true);

      return written;
    }

    public event EventHandler<string> TextReceived;

    #endregion Handling data

    #region IDisposable Support
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool bDisposing)
    {
      // Calls with bDisposing false do nothing; only explicit Dispose closes the port.
      if (!bDisposing)
      {
        return;
      }

      // Any exception from Close is swallowed during disposal.
      try
      {
            using (var cancelDispose = new ManualResetEvent(false))
            {
                Close();
            }
      }
      catch (Exception)
      {
      }
    }
    #endregion IDisposable Support
}
}
