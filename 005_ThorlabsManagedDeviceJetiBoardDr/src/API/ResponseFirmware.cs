/*
 * Wraps one firmware reply in read-only properties. Each public constructor takes one payload
 * shape: text, a ushort, uint or float array, a keyed raw file, a date or time, a confirmation
 * byte or an exception. Each chains to the private constructor, which empties every array, stores
 * the error, parses FloatValue text and derives Confirmation. The static Prepare helpers turn raw
 * byte buffers into typed arrays, swapping byte order first when needed. TraceResponse formats the
 * reply for the log, and some constructors call it on a background task.
 */
using Microsoft.Extensions.Logging;
using Thorlabs.SpectraData.Exchange;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

namespace Thorlabs.ManagedDevice.JetiBoardDriver.API {
    public sealed class ResponseFirmware : IResponseFirmware
    {
        public DateTime Timestamp
        {
            get;
            private set;
        }
        public string DeviceId
        {
            get;
            private set;
        }
        public string Command
        {
            get;
            private set;
        }
        /// <summary>
        /// Exposes SpectrometerError as a plain Exception; number parsing and file decoding replace
        /// it when they fail.
        /// </summary>
        public Exception Error => SpectrometerError;
        internal SpectrometerException SpectrometerError
        {
            get;
            private set;
        }
        public ResponseType DataType
        {
            get;
            private set;
        }
        public string Response
        {
            get;
            private set;
        }
        public float NumberFromResponse
        {
            get;
            private set;
        }
        public string[] TextualMeas
        {
            get;
            private set;
        }
        public ushort[] BinaryMeas
        {
            get;
            private set;
        }
        public uint[] BinaryRefer
        {
            get;
            private set;
        }
        public float[] BinaryCalc
        {
            get;
            private set;
        }
        public double[] BinaryFileAmp
        {
            get;
            private set;
        }
        /// <summary>
        /// Set only for BinaryChunkFile replies: the key's bits read as a double, rounded to 3
        /// decimals.
        /// </summary>
        public double ChunkFileAmp
        {
            get;
            private set;
        }
        public DateTime DateResponse
        {
            get;
            private set;
        }
        public DateTime TimeResponse
        {
            get;
            private set;
        }
        /// <summary>
        /// The private constructor sets it false whenever an error is stored. The array
        /// constructors then overwrite it from the payload length, and a confirmation byte counts
        /// only when it equals ACK.
        /// </summary>
        public bool Confirmation
        {
            get;
            private set;
        }
        /// <summary>
        /// Text reply, traced on a background task; with FloatValue the text is also parsed, and a
        /// parse failure leaves an error and Confirmation false.
        /// </summary>
        public ResponseFirmware(ILogger logger, string deviceId, string command, string data, ResponseType dataType)
            : this(logger, deviceId, command, dataType, true, null, true, data) {
        }
        /// <summary>
        /// Word-array reply without tracing. The chained call fills the defaults, then data,
        /// Confirmation (true only when non-empty) and the caller's timestamp replace them. Null
        /// data throws at data.Length.
        /// </summary>
        public ResponseFirmware(ILogger logger, string deviceId, string command, ushort[] data, ResponseType dataType, DateTime timestamp)
             : this(logger, deviceId, command, dataType, false, null, true, "") {
            BinaryMeas = data;
            Confirmation = data.Length > 0;
            Timestamp = timestamp;
        }
        /// <summary>
        /// Raw file reply: the key becomes ChunkFileAmp or Timestamp depending on dataType, and
        /// PrepareBinaryFile decodes the bytes as doubles, possibly swapping them in place.
        /// </summary>
        public ResponseFirmware(ILogger logger, string deviceId, string command, KeyValuePair<ulong, byte[]> dataRaw, ResponseType dataType)
             : this(logger, deviceId, command, dataType, false, null, true, "") {

            ulong ts_unix = dataRaw.Key;

            // The code treats a chunked file's key as a chunk number rather than a time, so
            // Timestamp falls back to the current UTC time.
            if (dataType == ResponseType.BinaryChunkFile) {
                double ts_chunk = BitConverter.ToDouble(BitConverter.GetBytes(ts_unix), 0);
                ChunkFileAmp = Math.Round(ts_chunk, 3);
                Timestamp = DateTime.UtcNow;
            } else {
                // Other keys are Unix seconds. A key above long.MaxValue yields local
                // DateTime.Now, and one past DateTime.MaxValue makes this constructor throw.
                Timestamp = FromUnixTimestamp(ts_unix);
            }
            // A zero-byte payload decodes to an empty array with no error, so Confirmation is
            // false while Error stays null. Null data, 1 to 7 bytes or a length not divisible by 8
            // set an error.
            if (!PrepareBinaryFile(dataRaw.Value, out double[] data, out Exception ex)) {
                SpectrometerError = new JetiBoardDriverException(logger, "Cannot extract file from binary response", ex);
                Confirmation = false;
            } else {
                BinaryFileAmp = data;
                Confirmation = data.Length != 0;
            }
            // Traced here, once the payload is in place, because the chained call ran with
            // withTrace false.
            if (logger != null) {
                Task.Run(() => TraceResponse(logger));
            }
        }
        /// <summary>
        /// DataType is fixed to BinaryInt; Confirmation is true only for a non-empty array, and
        /// nothing is traced.
        /// </summary>
        public ResponseFirmware(ILogger logger, string deviceId, string command, uint[] data)
             : this(logger, deviceId, command, ResponseType.BinaryInt, false, null, true, "") {
            BinaryRefer = data;
            Confirmation = data.Length > 0;
        }
        /// <summary>
        /// Same as the uint constructor, but for float values with DataType BinaryFloat.
        /// </summary>
        public ResponseFirmware(ILogger logger, string deviceId, string command, float[] data)
             : this(logger, deviceId, command, ResponseType.BinaryFloat, false, null, true, "") {
            BinaryCalc = data;
            Confirmation = data.Length > 0;
        }
        /// <summary>
        /// Only Date and Time are accepted, filling DateResponse or TimeResponse; any other type
        /// throws ArgumentException, so no object is returned.
        /// </summary>
        public ResponseFirmware(ILogger logger, string deviceId, string command, DateTime data, ResponseType timestampType)
             : this(logger, deviceId, command, timestampType, false, null, true, "") {
            if (timestampType == ResponseType.Date) {
                DateResponse = data;
            } else if (timestampType == ResponseType.Time) {
                TimeResponse = data;
            } else {
                throw new ArgumentException("Invalid data type for using timestamp based Constructor", nameof(timestampType));
            }
        }
        /// <summary>
        /// Confirmation is true only when the byte equals ResponseError.ACK; any other byte shows
        /// as rejected in the trace.
        /// </summary>
        public ResponseFirmware(ILogger logger, string deviceId, string command, byte confirmation)
             : this(logger, deviceId, command, ResponseType.BinaryConfirmation, true, null, confirmation == (byte)ResponseError.ACK, "") {
        }
        /// <summary>
        /// Error reply: storing the exception forces Confirmation false, and the trace shows the
        /// exception message.
        /// </summary>
        public ResponseFirmware(ILogger logger, string deviceId, string command, SpectrometerException ex)
             : this(logger, deviceId, command, ResponseType.NoOutput, true, ex, true, "") {
        }
        /// <summary>
        /// Shared setup for every public constructor. All array properties start empty rather than
        /// null, so readers can test Length directly. Timestamp defaults to now in UTC, and some
        /// callers overwrite it afterwards.
        /// </summary>
        private ResponseFirmware(ILogger logger, string deviceId, string command, ResponseType dataType, bool withTrace = false, SpectrometerException ex = null, bool confirmation = true, string response = "") {
            DeviceId = deviceId;
            Command = command;
            Timestamp = DateTime.UtcNow;
            DataType = dataType;
            TextualMeas = new string[] { };
            Response = response;
            BinaryMeas = new ushort[] { };
            BinaryRefer = new uint[] { };
            BinaryCalc = new float[] { };
            BinaryFileAmp = new double[] { };
            SpectrometerError = ex;
            // Parsing runs before Confirmation is chosen, so a failed parse, which stores an
            // error, turns Confirmation false.
            if (DataType == ResponseType.FloatValue) {
                ExtractResponse_Number(logger);
            }
            if (Error == null) {
                Confirmation = confirmation;
            } else {
                Confirmation = false;
            }
            // Only the constructors with empty bodies pass withTrace true, so the traced fields
            // are final; the log call runs on a thread-pool task that is not awaited.
            if (withTrace && logger != null) {
                Task.Run(() => TraceResponse(logger));
            }
        }
        public const string TraceSperator = "; ";
        /// <summary>
        /// Builds a header from DeviceId and Command and appends a part chosen by DataType, or the
        /// error message when Error is set. Types with no case here, such as BinaryWord or Date,
        /// give an empty string and log nothing. Example: device 'A', command 'X' and FloatValue
        /// response '1.5' give From Device: 'A'; by command: 'X'; received response: '1.5';
        /// extracted float value: (1.5), with the float formatted in the current culture.
        /// </summary>
        public string TraceResponse(ILogger logger = null) {
            string uniq = $"From Device: '{DeviceId}'; by command: '{Command}'";
            string val = string.Empty;
            if (Error == null) {
                if (DataType == ResponseType.SingleLine) {
                    val = $"received response: '{Response}'; ";
                }
                if (DataType == ResponseType.FloatValue) {
                    val = $"received response: '{Response}'{TraceSperator}extracted float value: ({NumberFromResponse})";
                }
                if (DataType == ResponseType.BinaryConfirmation) {
                    val = $"received confirmation symbol: '{(Confirmation ? "confirmed" : "rejected")}'; ";
                }
                if (DataType == ResponseType.BinaryFile || DataType == ResponseType.BinaryChunkFile) {
                    // An empty array, including one decoded from a zero-byte payload, is reported
                    // as no file received.
                    if (BinaryFileAmp.Length > 0) {
                        if (DataType == ResponseType.BinaryChunkFile) {
                            val = $"received a file with an array of double values of length: ({BinaryFileAmp?.Length}){TraceSperator}which is a chunk number: '{ChunkFileAmp}'";
                        } else {
                            val = $"received a file with an array of double values of length: ({BinaryFileAmp?.Length}){TraceSperator}";
                        }
                    } else {
                        val = "no file received; ";
                    }
                }
            } else {
                val = $"Error occurred, check Logs for details on it: '{Error.Message}'";
            }
            if (!string.IsNullOrEmpty(val)) {
                string msg = uniq + TraceSperator + val;
                logger?.LogTrace(msg);
                return msg;
            }
            return string.Empty;
        }
        /// <summary>
        /// Changes nothing when an error is already stored; on a parse failure it replaces
        /// SpectrometerError with a new exception carrying the reason.
        /// </summary>
        private bool ExtractResponse_Number(ILogger logger) {
            if (Error != null) {
                return false;
            }
            if (TryConvertResponseToNumber(Response, out float result, out string issue)) {
                NumberFromResponse = result;
                return true;
            }
            SpectrometerError = new JetiBoardDriverException(logger, issue);
            return false;
        }
        public static bool TryConvertResponseToNumber(string content, out float result, out string issue) {
            result = 0f;
            issue = string.Empty;
            if (string.IsNullOrEmpty(content)) {
                issue = "Cannot extract information from empty response";
                return false;
            }
            string searchable = content?.Replace('\u0003', '0').Replace('\u0006', '0').Split(' ').FirstOrDefault();
            if (string.IsNullOrEmpty(searchable)) {
                issue = $"Cannot extract information from response: {content}";
                return false;
            }
            if (!float.TryParse(searchable, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out result)) {
                issue = $"Cannot extract information from truncated response text: {searchable}";
                return false;
            }
            return true;
        }

        /// <summary>
        /// XORed with sortedBigEndian, it swaps bytes exactly when the buffer's order differs from
        /// the machine's; with the default false on a little-endian machine nothing is swapped.
        /// </summary>
        public static readonly bool RuntimeIsBigEndian = !BitConverter.IsLittleEndian;

        /// <summary>
        /// Decodes 16-bit words into doubles, reversing each byte pair in the caller's array when a
        /// swap is needed. Success needs an even length of at least 4: the edge clamp reads
        /// data[1], and an odd tail makes the last read throw, both caught. Example: words 24576,
        /// 24575, 10, 20 become 24575, 24575, 10, 10, because the first and last values are lowered
        /// to their neighbours when higher.
        /// </summary>
        public static bool PrepareBinaryMeas(byte[] raw, out double[] data, out Exception ex, bool sortedBigEndian = false) {
            bool result = false;
            if (raw == null) {
                ex = new ArgumentNullException(nameof(raw), "Null dataset");
                return HandleResult_Fail(out data);
            }

            int rawSize = raw.Length;
            if (rawSize < 2) {
                ex = new ArgumentException("Empty dataset", nameof(raw));
                return HandleResult_Fail(out data);
            }

            if (RuntimeIsBigEndian ^ sortedBigEndian) {
                for (int i = 0; i + 2 <= rawSize; i += 2) {
                    Array.Reverse(raw, i, 2);
                }
            }

            try {
                data = new double[rawSize / 2];
                for (int i = 0; i < rawSize; i += 2) {
                    data[i / 2] = BitConverter.ToUInt16(raw, i);
                }
                // remove floating effect ==> xxxx xxxx 0x5FFF 0x6000 xxxx xxxx 
                if (data[0] > data[1]) {
                    data[0] = data[1];
                }
                int last = data.Length - 1;
                if (data[last] > data[last - 1]) {
                    data[last] = data[last - 1];
                }
            } catch (Exception e) {
                ex = e;
                return HandleResult_Fail(out data);
            }
            ex = null;
            return true;

            // Returns result, which is still false on every failure path, and hands back an empty
            // array so data is never null.
            bool HandleResult_Fail(out double[] empty) {
                empty = Array.Empty<double>();
                return result;
            }
        }
        /// <summary>
        /// Decodes 32-bit unsigned ints, swapping each 4-byte group in the caller's array when
        /// needed. Success needs a positive multiple of 4 bytes: with 6 bytes, one element is
        /// allocated, then the read at offset 4 throws and is caught.
        /// </summary>
        public static bool PrepareBinaryRefer(byte[] raw, out uint[] data, out Exception ex, bool sortedBigEndian = false) {
            bool result = false;
            if (raw == null) {
                ex = new ArgumentNullException(nameof(raw), "Null dataset");
                return HandleResult_Fail(out data);
            }

            int rawSize = raw.Length;
            if (rawSize < 4) {
                ex = new ArgumentException("Empty dataset", nameof(raw));
                return HandleResult_Fail(out data);
            }

            if (RuntimeIsBigEndian ^ sortedBigEndian) {
                for (int i = 0; i + 4 <= rawSize; i += 4) {
                    Array.Reverse(raw, i, 4);
                }
            }

            try {
                data = new uint[rawSize / 4];
                for (int i = 0; i < rawSize; i += 4) {
                    data[i / 4] = BitConverter.ToUInt32(raw, i);
                }
            } catch (Exception e) {
                ex = e;
                return HandleResult_Fail(out data);
            }
            ex = null;
            return true;

            bool HandleResult_Fail(out uint[] empty) {
                empty = new uint[] { };
                return result;
            }
        }
        /// <summary>
        /// Same rules as PrepareBinaryRefer, decoding 4-byte floats with ToSingle.
        /// </summary>
        public static bool PrepareBinaryCalc(byte[] raw, out float[] data, out Exception ex, bool sortedBigEndian = false) {
            bool result = false;
            if (raw == null) {
                ex = new ArgumentNullException(nameof(raw), "Null dataset");
                return HandleResult_Fail(out data);
            }

            int rawSize = raw.Length;
            if (rawSize < 4) {
                ex = new ArgumentException("Empty dataset", nameof(raw));
                return HandleResult_Fail(out data);
            }

            if (RuntimeIsBigEndian ^ sortedBigEndian) {
                for (int i = 0; i + 4 <= rawSize; i += 4) {
                    Array.Reverse(raw, i, 4);
                }
            }

            try {
                data = new float[rawSize / 4];
                for (int i = 0; i < rawSize; i += 4) {
                    data[i / 4] = BitConverter.ToSingle(raw, i);
                }
            } catch (Exception e) {
                ex = e;
                return HandleResult_Fail(out data);
            }
            ex = null;
            return true;

            bool HandleResult_Fail(out float[] empty) {
                empty = new float[] { };
                return result;
            }
        }
        /// <summary>
        /// Decodes 8-byte doubles for file replies. Unlike the other decoders, zero bytes succeed
        /// with an empty array and no error. Otherwise the length must be a positive multiple of 8,
        /// and the swap sits inside the try.
        /// </summary>
        private static bool PrepareBinaryFile(byte[] raw, out double[] data, out Exception ex, bool sortedBigEndian = false) {
            bool result = false;
            if (raw == null) {
                ex = new ArgumentNullException(nameof(raw), "Null dataset");
                return HandleResult_Fail(out data);
            }

            int size = raw.Length;
            // getting only information about folder or something else hidden in byte alignment
            if (size == 0) {
                data = new double[] { };
                ex = null;
                return true;
            }

            // reading the corruption of data on connection layer
            if (size < 8) {
                ex = new ArgumentException("Empty dataset", nameof(raw));
                return HandleResult_Fail(out data);
            }

            try {
                if (RuntimeIsBigEndian ^ sortedBigEndian) {
                    for (int i = 0; i + 8 <= size; i += 8) {
                        Array.Reverse(raw, i, 8);
                    }
                }

                data = new double[size / 8];
                for (int i = 0; i < size; i += 8) {
                    data[i / 8] = BitConverter.ToDouble(raw, i);
                }
            } catch (Exception e) {
                ex = e;
                return HandleResult_Fail(out data, e);
            }
            ex = null;
            return true;

            bool HandleResult_Fail(out double[] empty, Exception issue = null) {
                empty = new double[] { };
                return result;
            }
        }
        /// <summary>
        /// Values above long.MaxValue return DateTime.Now, which is local time, while other results
        /// are UTC. AddSeconds throws ArgumentOutOfRangeException for values above 253402300799,
        /// where the result would pass DateTime.MaxValue.
        /// </summary>
        public static DateTime FromUnixTimestamp(ulong unixTimestamp) {
            if (unixTimestamp > (ulong)long.MaxValue) {
                return DateTime.Now;
            }
            // Unix timestamp is seconds past epoch
            long unxTime = (long)unixTimestamp;
            return new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc).AddSeconds(unxTime);
        }
    }
}
