/*
 * Parses one device reply from byte chunks as a state machine, so a reply split across reads
 * resumes where it stopped. The constructor sets the start state from the format.
 * ExtractBinaryData then advances as far as each chunk allows through the handshake (ACK then BEL,
 * or '#' and a digit count), the length field, an optional 8-byte timestamp and the payload, while
 * textual replies collect bytes up to the line separator. PushToParsing, called before feeding,
 * skips the handshake for FormatAtime, and Finished tells the caller when to stop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Thorlabs.ManagedDevice.SerialPortDriver
{
  internal class SerialBinaryMessage
  {
    /// <summary>
    /// Protocol control bytes: NAK rejects a request, ACK accepts it, BEL precedes the binary
    /// length and '#' opens a file size header.
    /// </summary>
    private const byte Ack = 6;
    private const byte Nak = 21;
    private const byte Bell = 7;
    private const byte Hash = 35;

    public static readonly bool RuntimeIsBigEndian = !BitConverter.IsLittleEndian;

    /// <summary>
    /// Strips ETX, ENQ, ACK, BEL, NAK, CR and LF from decoded text; null or empty input is returned
    /// as is.
    /// </summary>
    public static readonly Func<string, string> ClearNonPrintingSymbols = (line) => (string.IsNullOrEmpty(line)) ? line :
       line.Replace("\u0003", string.Empty).Replace("\u0005", string.Empty).Replace("\u0006", string.Empty).Replace("\u0007", string.Empty).Replace("\u0015", string.Empty)
                                                                                                         .Replace("\u000D", string.Empty).Replace("\u000A", string.Empty);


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

    /// <summary>
    /// 8 for FormatAtime and MMemFile, since DataTimestamp is created 8 long and never replaced,
    /// and 0 otherwise.
    /// </summary>
    private int SzTimestamp
    {
      get
      {
        return ((Format == SupportedMessageType.FormatAtime) || (Format == SupportedMessageType.MMemFile)) ? DataTimestamp.Length : 0;
      }
    }

    public byte LineSeparator
    {
        get;
        private set;
    }

    public bool SortedBigEndian
    {
      get;
      private set;
    }

    /// <summary>
    /// True when wire and host byte orders differ, e.g. a little-endian host with sortedBigEndian
    /// true gives false ^ true.
    /// </summary>
    private readonly bool _indianessConversion;
    public bool IndianessConversion
    {
      get
      {
        return _indianessConversion;
      }
    }

    public SupportedMessageType Format
    {
      get;
      private set;
    }

    internal State Process
    {
      get;
      private set;
    }

    public int Overall
    {
      get;
      private set;
    }

    private int _amountReceivedOverall;
    public byte[] DataOverall
    {
      get;
      private set;
    }

    public UInt64 Timestamp
    {
      get;
      private set;
    }

    private int AmountReceivedTimestamp;
    public byte[] DataTimestamp
    {
      get;
      private set;
    }
    
    private int _amountReceived;
    private byte[] _binaryData;
    public byte[] Dataset
    {
        get { return _binaryData; }
    }

    /// <summary>
    /// Set only by PushToParsing; lets an ACK or NAK arriving before the first length byte be
    /// dropped.
    /// </summary>
    private bool _skipConfirmations;

    public string ExtractedText 
    {
      get;
      private set;
    } = string.Empty;

    private readonly List<byte> _textualData = new List<byte>();

    public SerialBinaryMessage(SupportedMessageType format, byte lineSeparator, bool sortedBigEndian=false)
    {
      Format = format;
      LineSeparator = lineSeparator;

      // Files start by waiting for '#', text is collected at once, Skip starts in Undefined and so
      // is Finished immediately, and other formats wait for ACK.
      if (format == SupportedMessageType.MMemFile)
      {
        Process = State.RequestFile;
      }
      else if (format == SupportedMessageType.Textual)
      {
        Process = State.CollectText;
      }
      else if (format == SupportedMessageType.Skip)
      {
        Process = State.Undefined;
      }
      else
      {
        Process = State.Request;
      }

      SortedBigEndian = sortedBigEndian;
      _indianessConversion = RuntimeIsBigEndian ^ SortedBigEndian;
      DataTimestamp = new byte[8];
      DataOverall = new byte[2];

      // ByteConfirmation keeps its single reply byte here; other formats get a real buffer once
      // the length is known.
      if (format == SupportedMessageType.ByteConfirmation)
      {
        _binaryData = new byte[1];
      }
      else
      {
        _binaryData = new byte[0];
      }

    }

    public bool Finished
    {
      get
      {
        return (Process == State.Complete) || (Process == State.Reject) || (Process == State.Error) || (Process == State.Undefined);
      }
    }


    /// <summary>
    /// Returns true when unconsumed bytes remain after position, so the caller calls again from
    /// there. State blocks fall through, so one call may cover several fields; running short
    /// mid-field returns false and keeps partial counts for the next chunk. Null data returns false
    /// with position unchanged.
    /// </summary>
    public bool ExtractBinaryData(byte[] data, ushort offset, out ushort position)
    {
      position = offset;
      if (data == null)
      {
        return false;
      }
      // Error consumes nothing and returns true, so Finished, not the return value, shows the end.
      if (Process == State.Error)
      {
        return true;
      }

      int sz = data.Length;

      if ((Process == State.Request) && (sz > position))
      {
        if (sz <= position)
        {
          return false;
        }

        if (Format == SupportedMessageType.ByteConfirmation)
        {
          _binaryData[0] = data[position];
          Process = State.Complete;
          position++;
          return (position < sz);
        }

        if (Nak == data[position])
        {
          position++;
          Process = State.Reject;
          return (position < sz);
        }

        // Bytes other than ACK or NAK are skipped one per call until ACK arrives.
        if (Ack != data[position])
        {
          // Confirmations.
          position++;
          return (position < sz);
        }

        position++;
        Process = State.Prepare;
      }

      if ((Process == State.RequestFile) && (sz > position))
      {
        if (sz <= position)
        {
          return false;
        }

        if (Nak == data[position])
        {
          position++;
          Process = State.Reject;
          return (position < sz);
        }

        // Bytes before '#' other than NAK are discarded one per call.
        if (Hash == data[position])
        {
          position++;
          Process = State.DigitSz;
        }
        else
        {
          position++;
          return (position < sz);
        }
      }

      if (Process == State.Prepare)
      {
        if (sz <= position)
        {
          return false;
        }

        // Anything between ACK and BEL is discarded; BEL introduces the 2-byte length.
        if (Bell != data[position])
        {
          position++;
          return (position < sz);
        }
        position++;
        Process = State.Length;
      }

      if (Process == State.DigitSz)
      {
        if (sz <= position)
        {
          return false;
        }

        // The ASCII digit after '#' gives how many length digits follow, e.g. '3' for three; '0'
        // is an Error and non-digits are skipped.
        byte sizeDigitSz = data[position];
        char digitSz = Convert.ToChar(sizeDigitSz);

        if (!char.IsDigit(digitSz))
        {
          position++;
          return (position < sz);
        }

        position++;

        int amountOfDigits = digitSz - '0';
        if ((amountOfDigits > 0) && (amountOfDigits < 10))
        {
          DataOverall = new byte[amountOfDigits];
          Process = State.DigitsLength;
        }
        else
        {
          Process = State.Error;
          return (position < sz);
        }
      }

      if (Process == State.Length)
      {
        while (_amountReceivedOverall < DataOverall.Length)
        {
          if (sz < position + 1)
          {
            return false;
          }

          byte sizeTotalReceived = data[position];
          // With confirmations skipped, an ACK or NAK before any length byte is consumed without
          // being stored.
          if ((_amountReceivedOverall <= 0) && _skipConfirmations && ((Ack == sizeTotalReceived) || (Nak == sizeTotalReceived)))
          { 
          }
          else
          { 
            DataOverall[_amountReceivedOverall] = sizeTotalReceived;
            _amountReceivedOverall++;
          }
          position++;
        }

        if (IndianessConversion)
        {
          Array.Reverse(DataOverall);
        }

        UInt16 sizeOverall = BitConverter.ToUInt16(DataOverall, 0);
        // E.g. bytes 0x0A 0x00 on a little-endian host without conversion give 10; for FormatAtime
        // that leaves a 2-byte payload after the timestamp, while a size of 8 leaves none and is
        // an Error.
        if (sizeOverall <= SzTimestamp)
        {
          Process = State.Error;
          return true;
        }

        Overall = sizeOverall;
        _binaryData = new byte[Overall - SzTimestamp];
        Process = ((SzTimestamp <= 0)? State.Dataflow : State.Timestamp);
      }

      if (Process == State.DigitsLength)
      {
        while (_amountReceivedOverall < DataOverall.Length)
        {
          if (sz < position + 1)
          {
            return false;
          }

          DataOverall[_amountReceivedOverall] = data[position];
          position++;
          _amountReceivedOverall++;
        }

        int sizeTotalOverall;
        // Decimal ASCII, e.g. "512" for an MMemFile gives Overall 512 and a 504-byte payload after
        // the timestamp; unparsable text or a size below 8 is an Error.
        if (int.TryParse(Encoding.ASCII.GetString(DataOverall), out sizeTotalOverall) && (sizeTotalOverall >= SzTimestamp))
        {
          Overall = sizeTotalOverall;
          _binaryData = new byte[Overall - SzTimestamp];
          Process = ((SzTimestamp <= 0) ? State.Dataflow : State.Timestamp);
        }
        else
        {
          Process = State.Error;
          return true;
        }
      }

      if (Process == State.Timestamp)
      {
        // Fills the 8 timestamp bytes, across calls if needed, before reading them as one value.
        while (AmountReceivedTimestamp < SzTimestamp)
        {
          if (sz < position + 1)
          {
            return false;
          }

          DataTimestamp[AmountReceivedTimestamp] = data[position];
          position++;
          AmountReceivedTimestamp++;
        }

        if (IndianessConversion)
        {
          Array.Reverse(DataTimestamp);
        }

        Timestamp = BitConverter.ToUInt64(DataTimestamp, 0);
        Process = State.Dataflow;
      }

      if ((Process == State.CollectText) && (sz > position))
      {
        // The separator byte is kept and decoded too; ClearNonPrintingSymbols removes it only if
        // it is one of its listed control characters.
        for (ushort iData = position; iData < sz; iData++)
        {
          byte symbol = data[iData];
          _textualData.Add(symbol);
          if (symbol == LineSeparator)
          {
            position = iData;
            position++;
            ExtractedText = ExtractText(_textualData);
            Process = State.Complete;
            return (position < sz);
          }
        }

        // Without a separator the whole chunk is buffered and collecting continues on the next
        // call.
        position = (ushort)sz;
        return false;
      }

      if (Process == State.Dataflow)
      {
        int remain = sz - position;

        if (remain <= 0)
        {
          return false;
        }

        int dataLen = _binaryData.Length;
        // _amountReceived <= Overall - SzTimestamp
        int request = dataLen - _amountReceived;
        // Copies only what the payload still needs: 10 bytes left in the chunk with 4 needed
        // copies 4 and returns true for the other 6.
        if (remain > request)
        {
          remain = request;
        }

        if ((dataLen > 0) && (remain > 0) && ((_amountReceived + remain) <= dataLen) &&
            ((position + remain) <= sz))
        {
          Array.Copy(data, position, _binaryData, _amountReceived, remain);
          _amountReceived += remain;

          if (_amountReceived == dataLen)
          {
            Process = State.Complete;
          }

          int positionEnd = position + remain;
          if (positionEnd < sz)
          {
            position = (ushort)positionEnd;
            return true;
          }

          return false;
        }

        Process = State.Error;
        return true;
      }

      return (position < sz);
    }

    /// <summary>
    /// Moves a FormatAtime message still in Request straight to the length field, skipping ACK and
    /// BEL and ignoring a leading ACK or NAK; otherwise returns false and changes nothing.
    /// </summary>
    public bool PushToParsing()
    {
      if ((Process == State.Request) && (Format == SupportedMessageType.FormatAtime))
      {
        _skipConfirmations = true;
        Process = State.Length;
        return true;
      }

      return false;
    }
    
    /// <summary>
    /// Decodes as ASCII, where bytes above 127 become '?', then strips control characters; null,
    /// empty or failing input gives empty text.
    /// </summary>
    public static string ExtractText(List<byte> buffer)
    {
      try
      {
        byte[] data = buffer?.ToArray();
        if (data == null)
        {
          return string.Empty;
        }

        int cnt = data.Length;
        if (cnt <= 0)
        {
          return string.Empty;
        }

        string text = Encoding.ASCII.GetString(data, 0, cnt);
        text = ClearNonPrintingSymbols(text);

        return text;
      }
      catch(Exception)
      {
        return string.Empty;
      }
    }
  }
}
