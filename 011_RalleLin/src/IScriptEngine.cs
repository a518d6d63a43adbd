using System;

namespace RalleLin
{
    /*
     * TERMS (for the Scripting Language Use Only, any other usage is considered to be utterly incorrect):
     * Graph refer to the plot that displays one or multiple traces. Depending
     * on the instrument's firmware it can either be a 2D or 3D graph.
     * Trace as a class actually refers to the concept of a 'plot'. The Data corresponding
     * to the 'points' on the plot are instead referred to as SpectrumData.
     * 
     * Don't' use abbreviations in variable names because they do not cause any
     * code size increase (due to going through a pre-processor), and
     * also they look sloppy.
     * 
     * ENUMS:
     * Enumeration Yy1, means Yy when passed to 'value' parameter. Often enumerations
     * are presented in the form of two nominal values, for example PNG or JPG, where for 2 respectively
     * these values need to be supplied. In these cases the first value mentioned is always order of 0.
     */
    public interface IScriptEngine
    {
        // --------------------------------------------------------
        // Interface for the External Scripting Language
        // --------------------------------------------------------

        // Output (Scripting language shall not make use of stdout or fopen() !) and stdout | fopen() will not work anyway with this app
        //
        void DirectOutputToFile(String fullFileName);
        void DirectOutputToConsole();
        void WriteLine(String message);

        void Sleep(int milliseconds);

        /// <summary>
        /// Long scripts should check this flag and stop when it is set.
        /// </summary>
        bool CancellationPending { get; set; }

        /// <summary>
        /// Casts to T.
        /// </summary>
        T CastObjectTo<T>(object obj) where T : class;
    }
}
