/*
 * Lets a dialog's settings be read and restored as a single XML element, as StitchTracesDialog
 * does.
 */
using global::System;
using global::System.Diagnostics;
using global::System.Runtime.CompilerServices;
using global::System.Runtime.InteropServices;
using global::System.Text;
using global::System.Xml.Linq;
using global::FTSGUI;


namespace FTSGUI
{
    internal interface IOptionDialog
    {
        XElement Configuration { get; set; }
    }
}
