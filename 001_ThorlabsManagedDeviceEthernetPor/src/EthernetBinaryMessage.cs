/*
 * Reassembles one device response from a byte stream that may arrive in several chunks. It does
 * this with a state machine held in Process, which persists across calls to ExtractBinaryData. The
 * constructor picks the starting state from the format. Binary formats then pass through
 * acknowledgement bytes, a length field (two raw bytes, or an ASCII "#n" digit count followed by n
 * digits), an optional eight-byte timestamp and the payload. The textual format instead collects
 * bytes up to LineSeparator. Counters and partly filled buffers survive between calls, so the
 * caller feeds each chunk with the returned position until Finished is true, and PushToParsing can
 * restart a FormatAtime reply at its length field.
 */
using System;
using System.Collections.Generic;
using System.Text;


namespace Thorlabs.ManagedDevice.EthernetPortDriver
{
    internal class EthernetBinaryMessage
    {
        public static readonly bool RuntimeIsBigEndian = !BitConverter.IsLittleEndian;
        
        /// <summary>
        /// Set when the wire byte order given by sortedBigEndian differs from the runtime's, so
        /// that multi-byte length and timestamp fields are reversed before BitConverter reads them.
        /// </summary>
        private readonly bool _indianessConversion;

        public byte LineSeparator { get; private set; }

        public bool SortedBigEndian { get; private set; }
        public bool IndianessConversion => _indianessConversion;
        public SupportedMessageType Format { get; private set; }
        internal State Process { get; private set; }

        /// <summary>
        /// Counts length-field bytes already stored in DataOverall, so a field split across chunks
        /// resumes where the previous call stopped.
        /// </summary>
        int _amountReceivedOverall;
        public int Overall { get; private set;  }
        public byte[]? DataOverall { get; private set; }

        public ulong Timestamp { get; private set; }
        public byte[]? DataTimestamp { get; private set; }
        int AmountReceivedTimestamp;

        /// <summary>
        /// Only FormatAtime and MMemFile carry the eight-byte timestamp, and it is counted inside
        /// the total length; for every other format this is zero and the Timestamp state is
        /// skipped.
        /// </summary>
        int SzTimestamp => Format is SupportedMessageType.FormatAtime or SupportedMessageType.MMemFile? DataTimestamp!.Length : 0;

        public string ExtractedText { get; private set; } = String.Empty;
        private readonly List<byte> _textualData = new List<byte>();

        public byte[]? Dataset => _binaryData;
        int _amountReceived;
        byte[]? _binaryData;

        bool _skipConfirmations = false;
        
        internal enum State
        {
            Undefined = 0,
            Error = 100,
            Request = 10,
            RequestFile = 11,
            Prepare = 20,
            DigitSz = 21,
            Length = 30,
            DigitsLength = 31,
            Timestamp = 40,
            Dataflow = 50,
            CollectText = 51,
            Complete = 60,
            Reject = 61

        };

        public EthernetBinaryMessage(SupportedMessageType format, byte lineSeparator, bool sortedBigEndian = false)
        {
            Format = format;
            LineSeparator = lineSeparator;

            // Skip starts in Undefined, which Finished counts as done, so such a message needs no
            // input; every format not listed here starts by waiting for an acknowledgement byte.
            if (format == SupportedMessageType.MMemFile)
                Process = State.RequestFile;
            else if (format == SupportedMessageType.Textual)
                Process = State.CollectText;
            else if (format == SupportedMessageType.Skip)
                Process = State.Undefined;
            else
                Process = State.Request;

            SortedBigEndian = sortedBigEndian;
            _indianessConversion = RuntimeIsBigEndian ^ SortedBigEndian;
            DataTimestamp = new byte[8];
            DataOverall = new byte[2];
            // ByteConfirmation preallocates its one-byte result; other formats get their real
            // payload buffer only once the length is known.
            if (format == SupportedMessageType.ByteConfirmation)
            {
                _binaryData = new byte[1];
            }
            else
            {
                _binaryData = new byte[0];
            }
        }

        public bool Finished => Process == State.Complete || Process == State.Reject || Process == State.Error || Process == State.Undefined;


        /// <summary>
        /// Strips a fixed set of control characters plus CR and LF from decoded text; null or empty
        /// input is returned unchanged.
        /// </summary>
        public static readonly Func<string, string> ClearNonPrintingSymbols = new Func<string, string>(
            (line) =>
                !String.IsNullOrEmpty(line) ? line.Replace("\x03", "").Replace("\x05", "").Replace("\x06", "")
                    .Replace("\x07", "").Replace("\x15", "").Replace("\r", "").Replace("\n", "") : line
        );

        /// <summary>
        /// Consumes bytes from data starting at offset and leaves position at the first unconsumed
        /// byte. It returns true when unconsumed bytes remain that the caller should pass in again,
        /// possibly the start of the next message. It returns false when the chunk is used up and
        /// more input is needed, and returns true in Error without consuming anything. The state
        /// blocks are sequential ifs, so one call can run Request, Prepare, Length and Dataflow on
        /// a single buffer.
        /// </summary>
        public bool ExtractBinaryData(byte[] data, ushort offset, out ushort position)
        {
            position = offset;

            if (data == null)
                return false;

            if (Process == State.Error)
                return true;

            int available = data.Length;

            if (Process == State.Request && available > position)
            {
                if (available <= position)
                    return false;

                // A confirmation-only message takes the next byte as its whole result, whatever
                // its value.
                if (Format == SupportedMessageType.ByteConfirmation)
                {
                    _binaryData![0] = data[position];
                    Process = State.Complete;
                    return ++position < available;
                }

                if (data[position] == MessageReference.ConfirmationReject) // Requested item is Rejected
                {
                    ++position;

                    Process = State.Reject;
                    return position < available;
                }

                // Any byte other than reject or success is consumed and skipped, so noise before
                // the acknowledgement is dropped one byte per call.
                var skipAckSymbol = data[position] == MessageReference.ConfirmationSuccess;

                ++position;

                if (skipAckSymbol){
                    Process = State.Prepare;
                }
                else
                {
                    return position < available;
                }
            }
            
            if (Process == State.RequestFile && available > position)
            {
                if (available <= position)
                    return false;

                if (data[position] == MessageReference.ConfirmationReject) // Requested item is Rejected
                {
                    ++position;

                    Process = State.Reject;
                    return position < available;
                }

                // Bytes before the header marker are dropped one per call, as in Request.
                var skipAckSymbol = data[position] == 0x23; // The form '#nNNN...' will be received
                ++position;

                if (skipAckSymbol){
                    Process = State.DigitSz;
                }
                else
                {
                    return position < available;
                }
            }

            if (Process == State.Prepare)
            {
                if (available <= position) // We waiting for recognizable pattern in the stream of response: ..[0x6, 0x7] and otherwise "REJECT or 0x0" <-
                    return false;

                // After the success byte the stream must show the AcquisitionFinished marker
                // before the length field; other bytes are skipped one per call.
                var skipFirstSymbol = data[position] == MessageReference.AcquisitionFinished;
                ++position;

                if (skipFirstSymbol)
                {
                    Process = State.Length;
                }
                else {
                    return position < available;
                }
            }

            if (Process == State.DigitSz)
            {
                if (available <= position)
                    return false;

                char code = Convert.ToChar(data[position]);
                bool digital = Char.IsDigit(code);
                ++position;

                if (digital)
                {
                    // Turns the ASCII digit into its value, e.g. '3' gives 3, so the next three
                    // bytes hold the decimal length; a zero count sets Error.
                    int sz = code - 48; 
                    if (sz > 0 && sz < 10)
                    {
                        DataOverall = new byte[ sz ];
                        Process = State.DigitsLength;
                    }
                    else
                    {
                        Process = State.Error;
                        return position < available;
                    }
                }
                else {
                    return position < available;
                }
            }

            if (Process == State.Length)
            {
                while (_amountReceivedOverall < DataOverall!.Length)
                {
                    if (available < (position + 1))
                        return false;

                    // Fills DataOverall across calls, returning false mid-field and resuming at
                    // _amountReceivedOverall next time. Only before the first length byte, and
                    // only after PushToParsing, confirmation bytes are dropped instead of stored.
                    var current = data[position];
                    //Skip/Drop a non-symbol for Atime length
                    if ( _amountReceivedOverall <= 0 && _skipConfirmations && (current == MessageReference.ConfirmationSuccess || current == MessageReference.ConfirmationReject) )
                    {
                        ++position;
                        continue;
                    }

                    DataOverall[_amountReceivedOverall] = current;
                    ++_amountReceivedOverall;
                    ++position;
                }

                if (_indianessConversion)
                    Array.Reverse(DataOverall);

                // Example: with sortedBigEndian on a little-endian runtime, the received bytes
                // 0x01 0x00 are reversed and read as 256.
                ushort total = BitConverter.ToUInt16(DataOverall, 0);
                
                // The total includes the timestamp, so a FormatAtime length of 8 or less leaves no
                // payload and becomes Error.
                if (total <= SzTimestamp)
                {
                    Process = State.Error;
                    return true;
                }

                Overall = total;

                // The payload buffer holds the total minus the timestamp, e.g. 120 - 8 = 112 bytes
                // for FormatAtime.
                _binaryData = new byte[Overall - SzTimestamp];

                Process = SzTimestamp > 0 ? State.Timestamp : State.Dataflow;
            }

            if (Process == State.DigitsLength)
            {
                while (_amountReceivedOverall < DataOverall!.Length)
                {
                    if (available < (position + 1))
                        return false;

                    DataOverall[_amountReceivedOverall] = data[position];
                    ++position;
                    ++_amountReceivedOverall;
                }

                int total;

                // Example: "#3120" yields the digits "120", so Overall is 120 and a 112-byte
                // MMemFile payload follows the 8-byte timestamp. Unlike the binary length, a total
                // equal to the timestamp size is accepted here.
                if (int.TryParse(Encoding.ASCII.GetString(DataOverall), out total))
                {
                    if (total >= SzTimestamp)
                    {
                        Overall = total;
                        _binaryData = new byte[Overall - SzTimestamp];

                        Process = SzTimestamp > 0 ? State.Timestamp : State.Dataflow;
                    }
                    else
                    {
                        Process = State.Error;
                        return true;
                    }
                }
                else
                {
                    Process = State.Error;
                    return true;
                }
            }

            if (Process == State.Timestamp)
            {
                while (AmountReceivedTimestamp < SzTimestamp )
                {
                    if (available < (position + 1))
                        return false;

                    DataTimestamp![AmountReceivedTimestamp] = data[position];
                    ++position;
                    ++AmountReceivedTimestamp;
                }

                // Reversed only once all eight bytes are in, so a timestamp split across chunks is
                // still converted correctly.
                if (_indianessConversion)
                    Array.Reverse(DataTimestamp);

                Timestamp = BitConverter.ToUInt64(DataTimestamp, 0);

                Process = State.Dataflow;
            }

            if (Process == State.CollectText && available > position)
            {
                // Every byte, including the separator, goes into _textualData, which persists
                // between calls, so a line split over chunks is joined before ExtractText cleans
                // it.
                for (ushort i = position; i < available; ++i)
                {
                    byte current = data[i];

                    _textualData.Add(current);

                    if (current == LineSeparator)
                    {
                        position = i;
                        ++position;

                        ExtractedText = ExtractText(_textualData);

                        Process = State.Complete;
                        return position < available;
                    }
                }

                // The whole chunk was consumed without a separator; the state stays CollectText
                // for the next chunk.
                position = (ushort) available;
                return false; //We have scanned all available bytes but the text still isn't complete
            }

            // States still waiting for a marker arrive here after skipping one byte and report
            // whether more bytes remain.
            if (Process != State.Dataflow)
                return position < available;

            int remain = available - position;

            if (remain <= 0)
                return false;

            // Copies no more than the payload still needs, so bytes of a following message stay in
            // data for the caller.
            int total_content = _binaryData!.Length; //Overall - timestamp;
            int request = total_content - _amountReceived;
            if (remain > request)
                remain = request;

            if (total_content > 0 && remain > 0 && (_amountReceived + remain <= total_content) && (position + remain) <= available)
            {
                Array.Copy(data, position, _binaryData, _amountReceived, remain);

                _amountReceived += remain;

                if (_amountReceived == total_content)
                    Process = State.Complete;

                var position_end = position + remain;

                // True means bytes after this payload remain at position; false means the chunk
                // ended exactly at or inside the payload.
                if (position_end < available)
                {
                    position = (ushort) position_end;
                    return true;
                }
                else
                { 
                    return false;
                }
            }

            
            // Any case the copy condition rejects, such as a zero-length payload buffer, ends in
            // Error.
            Process = State.Error;
            return true;
        }

        /// <summary>
        /// Used when a FormatAtime reply still sits in Request. Parsing jumps straight to the
        /// length field, and _skipConfirmations drops success or reject bytes that precede it.
        /// Returns true when the caller must run extraction again, and false for any other state or
        /// format.
        /// </summary>
        public bool PushToParsing()
        {
            // Reparse to Assume received '6' as start of stream
            if (Process == State.Request && Format == SupportedMessageType.FormatAtime)
            {
                _skipConfirmations = true;
                Process = State.Length;    
                return true; // Further reception/extraction operation have to be restarted
            }
            return false;
        }

        /// <summary>
        /// Decodes the collected bytes as ASCII and strips control characters; a null or empty
        /// buffer, or any exception while converting, yields an empty string.
        /// </summary>
        public static string ExtractText(List<byte> buffer)
        {
            try
            {
                byte[]? array = buffer?.ToArray();
                if (array == null)
                    return String.Empty;

                int bufferLength = array.Length;

                if (bufferLength <= 0)
                    return String.Empty;

                string text = Encoding.ASCII.GetString(array, 0, bufferLength);
                text = ClearNonPrintingSymbols(text);
                return text;
            }
            catch (Exception) {
                return String.Empty;
            }
        }
    }
}
