/*
 * Converts configuration objects to and from XElement through XmlSerializer, and gates both
 * directions on the same validation step. An object passes only when it is non-null, implements
 * IValidatableObject and its Validate call yields no results; otherwise SetConfiguration returns
 * false and GetConfiguration returns null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Thorlabs.ManagedClient.CompactSpectrograph.Config
{
    public static class GenerateConfiguration
    {
        /// <summary>
        /// Returns true only when deserialization succeeds and the result validates. target can be
        /// filled even when false is returned, if deserialization works but validation fails; it
        /// stays default when configuration is null or the serializer throws
        /// InvalidOperationException.
        /// </summary>
        public static bool SetConfiguration<T>(XElement configuration, out T target)
        {
            target = default(T);
            if (configuration == null)
            {
                return false;
            }

            try
            {
                var serializer = new XmlSerializer(typeof(T));
                target = (T)serializer.Deserialize(configuration.CreateReader());
                return ValidateConfiguration(target, out _);
            }
            catch (InvalidOperationException)
            {
                return false;
            }
        }


        public static XElement GetConfiguration<T>(T config)
        {
            if (!ValidateConfiguration(config, out _))
            {
                return null;
            }

            string partial = string.Empty;
            using (MemoryStream stream = new MemoryStream())
            {
                using (TextWriter writer = new StreamWriter(stream))
                {
                    // Mapping an empty prefix to an empty namespace keeps XmlSerializer from
                    // adding its xsi and xsd declarations to the root element.
                    var ns = new XmlSerializerNamespaces(new[] { new XmlQualifiedName(string.Empty, string.Empty) });
                    var serializer = new XmlSerializer(typeof(T));
                    serializer.Serialize(writer, config, ns);
                    var buffer = stream.ToArray();
                    if (buffer != null && buffer.Length > 0)
                    {
                        // The bytes written so far are decoded as UTF-8 and parsed into an
                        // element; an empty buffer leaves partial empty and gives a null result.
                        partial = Encoding.UTF8.GetString(stream.ToArray());
                    }
                }
            }

            return !string.IsNullOrEmpty(partial) ? XElement.Parse(partial) : null;
        }

        /// <summary>
        /// Any exception thrown by Validate is turned into a single failing result carrying its
        /// message, so this method reports failure instead of throwing.
        /// </summary>
        private static bool ValidateConfiguration<T>(T config, out IEnumerable<ValidationResult> results)
        {
            if(config == null)
            {
                results = new List<ValidationResult>() { new ValidationResult("Dataset is empty") };
                return false;
            }

            try
            {
                if (config is IValidatableObject vc)
                {
                    results = vc.Validate(new ValidationContext(config));
                }
                else
                {
                    results = new List<ValidationResult>() { new ValidationResult("Dataset cannot be validated") };
                }
            }
            catch (Exception ex)
            {
                results = new List<ValidationResult>() { new ValidationResult(ex?.Message) };
            }


            // A null results sequence counts as valid, the same as an empty one.
            return results == null || results.Count() == 0;
        }
    }
}
