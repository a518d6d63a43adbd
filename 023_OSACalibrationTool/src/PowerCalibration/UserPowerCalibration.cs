/*
 * Keeps the user's calibration points in a list ordered by wavelength and converts that list to
 * and from XML. Points are added through InsertCalibrationPoint, which keeps the order. The XML
 * constructor reads back the element and attribute names that Serialize writes. Numbers go through
 * invariant culture both ways, so the text does not depend on the machine's locale.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;

namespace OSACalibrationTool.PowerCalibration
{
    public class UserPowerCalibration : IPowerCalibration
    {
            List<UserPowerCalibrationPoint> _calibrationData;
            public UserPowerCalibration()
            {
                _calibrationData = new System.Collections.Generic.List<UserPowerCalibrationPoint>();
            }

            /// <summary>
            /// Expects a CalibrationPoints child holding Point elements; a missing
            /// CalibrationPoints element or a missing required attribute throws
            /// NullReferenceException. Points are kept in file order and not re-sorted.
            /// </summary>
            public UserPowerCalibration(XElement serialization)
            {
                _calibrationData = new System.Collections.Generic.List<UserPowerCalibrationPoint>();
                foreach (XElement element in serialization.Element("CalibrationPoints").Elements("Point"))
                {
                    UserPowerCalibrationPoint point = new UserPowerCalibrationPoint();
                    XAttribute attr = element.Attribute("Wavelength");
                    point.Wavelength = double.Parse(attr.Value, System.Globalization.CultureInfo.InvariantCulture);
                    attr = element.Attribute("OSAReading");
                    point.OSAPowerReading_mW = double.Parse(attr.Value, System.Globalization.CultureInfo.InvariantCulture);
                    attr = element.Attribute("ReferencePowerMeterSerial");
                    // Only the serial is optional, since Serialize leaves it out when it is empty.
                    if (null != attr)
                    {
                        point.ReferencePowerMeterSerial = attr.Value;
                    }
                    attr = element.Attribute("ReferencePowerReading_mW");
                    point.ReferencePowerReading_mW = double.Parse(attr.Value, System.Globalization.CultureInfo.InvariantCulture);
                    attr = element.Attribute("ReferencePowerUncertainty_percent");
                    point.ReferencePowerUncertainty_percent = double.Parse(attr.Value, System.Globalization.CultureInfo.InvariantCulture);
                    attr = element.Attribute("TimeStamp");
                    // Parsed with the current culture; the round-trip "o" text written by
                    // Serialize is ISO 8601 and parses back.
                    point.TimeStamp = DateTime.Parse(attr.Value);
                    _calibrationData.Add(point);
                }
            }

            /// <summary>
            /// Inserts before the first point with a larger wavelength, so points with equal
            /// wavelengths keep their insertion order. Example: with 1310 and 1550 stored, a new
            /// 1490 lands at index 1, while a new 1550 is appended after the existing 1550.
            /// </summary>
            public void InsertCalibrationPoint(UserPowerCalibrationPoint newReading)
            {
                for (int n = 0; n < _calibrationData.Count; n++)
                {
                    if (_calibrationData[n].Wavelength > newReading.Wavelength)
                    {
                        _calibrationData.Insert(n, newReading);
                        return;
                    }
                }
                _calibrationData.Add(newReading);
            }

            /// <summary>
            /// Returns the live list, so adding to it directly skips the wavelength ordering.
            /// </summary>
            public List<UserPowerCalibrationPoint> Calibration
            {
                // Return where this is sorted by Wavelength
                get { return _calibrationData; }
            }


            public XElement Serialize()
            {
                // The XML constructor never checks this root name; it only looks for the
                // CalibrationPoints child.
                XElement masterNode = new XElement("UserPowerCalibrationPoint");
                XElement listNode = new XElement("CalibrationPoints");
                foreach (var point in _calibrationData)
                {
                    XElement node = new XElement("Point");
                    node.Add(new XAttribute("Wavelength", point.Wavelength.ToString(System.Globalization.CultureInfo.InvariantCulture) ));
                    node.Add(new XAttribute("OSAReading", point.OSAPowerReading_mW.ToString( System.Globalization.CultureInfo.InvariantCulture) ));
                    if ( !string.IsNullOrEmpty(point.ReferencePowerMeterSerial) )
                    {
                        node.Add(new XAttribute("ReferencePowerMeterSerial", point.ReferencePowerMeterSerial.ToString(System.Globalization.CultureInfo.InvariantCulture)));
                    }
                    node.Add(new XAttribute("ReferencePowerReading_mW", point.ReferencePowerReading_mW.ToString( System.Globalization.CultureInfo.InvariantCulture )));
                    node.Add(new XAttribute("ReferencePowerUncertainty_percent", point.ReferencePowerUncertainty_percent.ToString(System.Globalization.CultureInfo.InvariantCulture)));
                    // The "o" round-trip format keeps the timestamp's full precision and its kind.
                    node.Add(new XAttribute("TimeStamp", point.TimeStamp.ToString("o")));

                    listNode.Add(node);
                }
                masterNode.Add(listNode);
                return masterNode;
            }
    }
}
