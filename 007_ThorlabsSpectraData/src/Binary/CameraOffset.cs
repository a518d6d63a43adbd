/*
 * Stores three short camera offsets with a version pair and converts them to and from a fixed-size
 * Base64 record. SerializeBase64 writes a start flag, the field count and the expected string
 * length, then each of the five fields as a type code from ConvertTypeBinaryData followed by its
 * value, and a completion flag. ParseBase64 reads the same layout back, rejecting any deviation
 * with a SpectrometerException; DeserializeBase64 uses it to build a new instance and
 * TransferBase64 to update this one. The TransferAdjustment overloads copy offsets from another
 * instance or from a coded aperture and report whether anything changed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using Thorlabs.SpectraData.Exchange;

namespace Thorlabs.SpectraData.Binary
{
    public class CameraOffset : IValidatableObject, ICloneable, IEquatable<CameraOffset>
    {
        /// <summary>
        /// ParseBase64 accepts only version 1.2, which is also what new instances carry.
        /// </summary>
        private const byte DefaultMajorVersion = 1;

        private const byte DefaultMinorVersion = 2;

        public const byte StartFlag = 0xFF;
        public const byte CompletionFlag = 0xFF;
        public const byte VariablesAmount = 5;
        /// <summary>
        /// Record size: 4 header bytes, 2 bytes per byte field, 3 per short field and 1 closing
        /// byte make 4 + 4 + 9 + 1 = 18 bytes, which Base64 encodes into exactly 24 characters
        /// without padding. Adding, removing or retyping a field changes this count, and
        /// ParseBase64 compares against this constant and VariablesAmount.
        /// </summary>
        public const ushort LengthBase64 = 24;

	    #region Accessors - First Group

	    private byte _majorVersion = DefaultMajorVersion;

	    public byte MajorVersion { get { return _majorVersion; } set { _majorVersion = value; } }

        private byte _minorVersion = DefaultMinorVersion;

        public byte MinorVersion { get { return _minorVersion; } set { _minorVersion = value; } }

        public short OffsetCircle { get; set; }

        public short OffsetVertical { get; set; }

        public short OffsetHorizontal { get; set; }
        #endregion

	    /// <summary>
	    /// The default instance has all three offsets at zero and the default version pair.
	    /// </summary>
	    public CameraOffset() : this(0, 0, 0)
	    {
	        
	    }

        public CameraOffset(short circle, short vert, short horiz)
        {
            OffsetCircle = circle;
            OffsetVertical = vert;
            OffsetHorizontal = horiz;
        }

        /// <summary>
        /// The writer is disposed before ToArray, so everything is flushed; BinaryWriter stores
        /// multi-byte values little-endian. Any exception yields an empty string, which ParseBase64
        /// refuses.
        /// </summary>
        public string SerializeBase64()
        {
            try
            {
                using (var stream = new MemoryStream())
                {
                    using (var writer = new BinaryWriter(stream))
                    {
                        writer.Write(StartFlag);
                        writer.Write(VariablesAmount);
                        // The header records the Base64 string length, not the byte count, and
                        // ParseBase64 compares it with the same constant.
                        writer.Write(LengthBase64);

                        writer.Write(ConvertTypeBinaryData.GetTypeBinaryData(typeof(byte)));
                        // The version pair written here comes from the properties, and ParseBase64
                        // accepts only 1.2, so a string written after MajorVersion or MinorVersion
                        // were changed fails to parse.
                        writer.Write(MajorVersion);

                        writer.Write(ConvertTypeBinaryData.GetTypeBinaryData(typeof(byte)));
                        writer.Write(MinorVersion);

                        writer.Write(ConvertTypeBinaryData.GetTypeBinaryData(typeof(short)));
                        writer.Write(OffsetCircle);

                        writer.Write(ConvertTypeBinaryData.GetTypeBinaryData(typeof(short)));
                        writer.Write(OffsetVertical);

                        writer.Write(ConvertTypeBinaryData.GetTypeBinaryData(typeof(short)));
                        writer.Write(OffsetHorizontal);

                        writer.Write(CompletionFlag);
                    }

                    return Convert.ToBase64String(stream.ToArray());
                }
            }
            catch
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Builds a new instance from a stored string; the result carries the default version pair.
        /// On failure it returns null with issue set: parser errors pass through unchanged, and
        /// other exceptions, such as a Base64 format error, are wrapped with the original as inner
        /// exception.
        /// </summary>
        public static CameraOffset DeserializeBase64(string storage, out SpectrometerException issue)
        {
            try
            {
                var parsed = ParseBase64(storage);
                issue = null;

                return new CameraOffset(parsed.Item1, parsed.Item2, parsed.Item3);
            }
            catch (SpectrometerException e)
            {
                issue = e;
                return null;
            }
            catch (Exception e)
            {
                issue = new SpectrometerException(string.Format("Cannot Deserialize Binary Data of Type {0}", nameof(CameraOffset)), e);
                return null;
            }
        }

        /// <summary>
        /// Updates the offsets of this instance in place. ParseBase64 finishes before any property
        /// is assigned, so a failed parse leaves all three offsets unchanged; the version fields
        /// are never touched.
        /// </summary>
        public bool TransferBase64(string storage, out SpectrometerException issue)
        {
            try
            {
                var parsed = ParseBase64(storage);
                OffsetCircle = parsed.Item1;
                OffsetVertical = parsed.Item2;
                OffsetHorizontal = parsed.Item3;

                issue = null;
                return true;
            }
            catch (SpectrometerException e)
            {
                issue = e;

                return false;
            }
            catch (Exception e)
            {
                issue = new SpectrometerException(string.Format("Cannot Deserialize Binary Data of Type {0}", nameof(CameraOffset)), e);

                return false;
            }
        }

        /// <summary>
        /// Returns the circle, vertical and horizontal offsets in that order.
        /// </summary>
        private static Tuple<short, short, short> ParseBase64(string storage)
        {
            string ErrorMessage(string details)
            {
                return string.Format(
                    $@"Cannot Deserialize Binary Data of Type - {nameof(CameraOffset)}: {details ?? "No details"}");
            }

            if (string.IsNullOrEmpty(storage))
            {
                throw new SpectrometerException(ErrorMessage($@"Cannot deserialize empty string"));
            }

            // The string length is checked before decoding, so a wrong-size record fails with a
            // clear message rather than later in the reader.
            if (storage.Length != LengthBase64)
            {
                throw new SpectrometerException(ErrorMessage(
                    $@"Inconsistent Length of given string, should be: {LengthBase64}"));
            }

            short c, v, h;
            // A 24-character string ending in padding decodes to fewer than 18 bytes; the reader
            // then runs out and throws EndOfStreamException, which the callers wrap.
            using (var stream = new MemoryStream(Convert.FromBase64String(storage)))
            {
                using (var reader = new BinaryReader(stream))
                {
                    if (reader.ReadByte() != StartFlag)
                    {
                        throw new SpectrometerException(ErrorMessage($@"Unknown Start Flag"));
                    }

                    var variables = reader.ReadByte();
                    if (variables != VariablesAmount)
                    {
                        throw new SpectrometerException(ErrorMessage(
                            $@"Defined amount of variables - {variables} - does not match known amount: {VariablesAmount}"));
                    }

                    var contained = reader.ReadUInt16();
                    if (contained != LengthBase64)
                    {
                        throw new SpectrometerException(ErrorMessage(
                            $@"Defined length of base64 string - {contained} - does not match known amount: {LengthBase64}"));
                    }

                    // Each field is preceded by its type code; ParseTypeBinaryData throws
                    // NotImplementedException for an unknown code, which also reaches the callers'
                    // general handler.
                    var binary = ConvertTypeBinaryData.ParseTypeBinaryData(reader.ReadByte());
                    byte version;
                    if (binary.Equals(typeof(byte)))
                    {
                        version = reader.ReadByte();

                        if (version != DefaultMajorVersion)
                        {
                            throw new SpectrometerException(ErrorMessage($@"Unknown {nameof(MajorVersion)}: {version}"));
                        }
                    }
                    else
                    {
                        throw new SpectrometerException(ErrorMessage(
                            $@"Unknown type for field {nameof(MajorVersion)} of {typeof(byte).FullName}: {binary.FullName}"));
                    }

                    binary = ConvertTypeBinaryData.ParseTypeBinaryData(reader.ReadByte());
                    if (binary.Equals(typeof(byte)))
                    {
                        version = reader.ReadByte();

                        if (version != DefaultMinorVersion)
                        {
                            throw new SpectrometerException(ErrorMessage($@"Unknown {nameof(MinorVersion)}: {version}"));
                        }
                    }
                    else
                    {
                        throw new SpectrometerException(ErrorMessage(
                            $@"Unknown type for field {nameof(MinorVersion)} of {typeof(byte).FullName}: {binary.FullName}"));
                    }

                    // Offsets are read in the same order they were written: circle, vertical,
                    // horizontal.
                    binary = ConvertTypeBinaryData.ParseTypeBinaryData(reader.ReadByte());
                    if (binary.Equals(typeof(short)))
                    {
                        c = reader.ReadInt16();
                    }
                    else
                    {
                        throw new SpectrometerException(ErrorMessage(
                            $@"Unknown type for field {nameof(OffsetCircle)} of {typeof(short).FullName}: {binary.FullName}"));
                    }

                    binary = ConvertTypeBinaryData.ParseTypeBinaryData(reader.ReadByte());
                    if (binary.Equals(typeof(short)))
                    {
                        v = reader.ReadInt16();
                    }
                    else
                    {
                        throw new SpectrometerException(ErrorMessage(
                            $@"Unknown type for field {nameof(OffsetVertical)} of {typeof(short).FullName}: {binary.FullName}"));
                    }

                    binary = ConvertTypeBinaryData.ParseTypeBinaryData(reader.ReadByte());
                    if (binary.Equals(typeof(short)))
                    {
                        h = reader.ReadInt16();
                    }
                    else
                    {
                        throw new SpectrometerException(ErrorMessage(
                            $@"Unknown type for field {nameof(OffsetHorizontal)} of {typeof(short).FullName}: {binary.FullName}"));
                    }

                    // The closing flag must follow the last offset; with the fixed length checked
                    // earlier, no bytes remain after it.
                    if (reader.ReadByte() != CompletionFlag)
                    {
                        throw new SpectrometerException(ErrorMessage($@"Unknown Completion Flag"));
                    }
                }
            }

            return new Tuple<short, short, short>(c, v, h);
        }

        /// <summary>
        /// Copies only the offsets that differ and returns true if at least one changed, so callers
        /// can skip work when nothing moved; a null source returns false, and version fields are
        /// never copied.
        /// </summary>
        public bool TransferAdjustment(CameraOffset source)
        {
            var updated = false;

            if (source == null)
            {
                return updated;
            }

            if (OffsetCircle != source.OffsetCircle)
            {
                OffsetCircle = source.OffsetCircle;

                updated = true;
            }

            if (OffsetVertical != source.OffsetVertical)
            {
                OffsetVertical = source.OffsetVertical;

                updated = true;
            }

            if (OffsetHorizontal != source.OffsetHorizontal)
            {
                OffsetHorizontal = source.OffsetHorizontal;

                updated = true;
            }

            return updated;
        }

        /// <summary>
        /// Same contract for a coded aperture source: its values are compared with this instance's
        /// offsets and converted with a (short) cast when they differ.
        /// </summary>
        public bool TransferAdjustment(Calibration.CodedAperture source)
        {
            var updated = false;

            if (source != null)
            {
                if (OffsetCircle != source.OffsetCircle)
                {
                    OffsetCircle = (short)source.OffsetCircle;

                    updated = true;
                }

                if (OffsetVertical != source.OffsetVertical)
                {
                    OffsetVertical = (short)source.OffsetVertical;

                    updated = true;
                }

                if (OffsetHorizontal != source.OffsetHorizontal)
                {
                    OffsetHorizontal = (short)source.OffsetHorizontal;

                    updated = true;
                }
            }

            return updated;
        }
	    
	    #region IClonable

        /// <summary>
        /// Sets the offsets through the constructor and the version pair directly, so the copy is
        /// equal to this instance by Equals.
        /// </summary>
        public object Clone()
        {
            return new CameraOffset(OffsetCircle, OffsetVertical, OffsetHorizontal)
            {
                _majorVersion = _majorVersion,
                _minorVersion = _minorVersion
            };
        }

        #endregion IClonable

        #region IEquatable

        public bool Equals(CameraOffset other)
        {
            if (other == null)
                return false;

            // The non-short-circuit & evaluates every comparison; the result is the same as with
            // &&.
            return (_majorVersion == other._majorVersion) &
                   (_minorVersion == other._minorVersion) &
                   (OffsetCircle == other.OffsetCircle) &
                   (OffsetVertical == other.OffsetVertical) &
                   (OffsetHorizontal == other.OffsetHorizontal);
        }

        /// <summary>
        /// There are no cross-field rules, so the list is always empty.
        /// </summary>
        IEnumerable<ValidationResult> IValidatableObject.Validate(ValidationContext validationContext)
	    {
            var results = new List<ValidationResult>();

            return results;
        }

    	#endregion IEquatable
	}
}
