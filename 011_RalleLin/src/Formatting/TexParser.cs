using System.Text;

namespace RalleLin.Formatting
{
    /// <summary>
    /// Turns TeX-like index markup into Unicode text: "_x" or "_{xy}" becomes subscript and
    /// "^x" or "^{xy}" superscript, e.g. "H_2O" gives "H₂O" and "10^{-3}" gives "10⁻³".
    /// Characters that have no Unicode sub- or superscript form are kept as they are.
    /// </summary>
    public class TexParser
    {
        private const string Normal = "0123456789+-=()";
        private const string Subscripts = "₀₁₂₃₄₅₆₇₈₉₊₋₌₍₎";
        private const string Superscripts = "⁰¹²³⁴⁵⁶⁷⁸⁹⁺⁻⁼⁽⁾";

        public string ToUnicodeString(string tex)
        {
            if (tex == null)
            {
                return null;
            }

            var result = new StringBuilder(tex.Length);
            int i = 0;
            while (i < tex.Length)
            {
                char c = tex[i];
                if ((c == '_' || c == '^') && i + 1 < tex.Length)
                {
                    string target = c == '_' ? Subscripts : Superscripts;
                    string group;
                    if (tex[i + 1] == '{')
                    {
                        int end = tex.IndexOf('}', i + 2);
                        if (end < 0)
                        {
                            end = tex.Length;
                        }
                        group = tex.Substring(i + 2, end - i - 2);
                        i = end + 1;
                    }
                    else
                    {
                        group = tex.Substring(i + 1, 1);
                        i += 2;
                    }
                    foreach (char g in group)
                    {
                        int index = Normal.IndexOf(g);
                        result.Append(index < 0 ? g : target[index]);
                    }
                }
                else
                {
                    result.Append(c);
                    i++;
                }
            }
            return result.ToString();
        }
    }
}
