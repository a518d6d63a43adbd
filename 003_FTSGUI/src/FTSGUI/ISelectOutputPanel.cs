/*
 * Contract for a panel that offers a supplied list of output traces to choose from. It also
 * exposes a label and a name-or-comment option together with its text.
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
    internal interface ISelectOutputPanel
    {
        void SetUpOutputSelector(OutputTraceIdentifyer[] items);

        OutputTraceIdentifyer SelectedItem { get; set; }

        string Label { get; set; }

        SetNameOrCommentOption SelectedNameOrCommentOption { get; set; }

        string SetNameOrComment { get; set; }
    }
}
