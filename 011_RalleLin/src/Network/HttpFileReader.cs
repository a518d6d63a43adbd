/*
 * Streams a file from a URL: setting URL sends the request at once and keeps the response and its
 * stream open, after which GetFileSize_Bytes and Read work on that response until Dispose releases
 * it.
 */
namespace RalleLin.Network
{
    using System;
    using System.IO;
    using System.Net;

    public class HttpFileReader : INetworkFileReader, IDisposable
    {
        public HttpFileReader()
        {
            this._isDisposed = false;
        }

        public Uri URL
        {
            get
            {
                return this._url;
            }

            set
            {
                this._url = value;
                WebRequest request = WebRequest.Create(this._url);
                // URL must be set before the size or Read calls, since both use the response and
                // stream opened here.
                this._response = request.GetResponse();
                this._responseStream = this._response.GetResponseStream();
            }
        }

        public virtual long GetFileSize_Bytes()
        {
            return this._response.ContentLength;
        }

        public virtual int Read(byte[] destinationBuffer, int maxBytes)
        {
            // Reads into the buffer from index 0 and returns the byte count actually read, which
            // can be below maxBytes; 0 means the stream has ended.
            return this._responseStream.Read(destinationBuffer, 0, maxBytes);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~HttpFileReader()
        {
            this.Dispose(false);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (this._isDisposed)
            {
                return;
            }
            
            // The finalizer path passes false and releases nothing, so the response is only closed
            // through an explicit Dispose.
            if (disposing && this._response != null)
            {
                this._response.Dispose();
                this._response = null;
            }
            
            this._isDisposed = true;
        }

        private WebResponse _response;

        private Stream _responseStream;
        
        private Uri _url;

        private bool _isDisposed;
    }
}
