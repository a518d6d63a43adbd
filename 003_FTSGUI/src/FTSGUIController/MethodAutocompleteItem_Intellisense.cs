/*
 * An autocomplete entry that splits its text into dot-separated parts, keeping each parenthesised
 * argument list inside one part, and matches a typed fragment part by part. Compare needs the
 * fragment to have as many segments as the item has parts, at most three, with an exact first
 * segment. The last segment then needs a prefix match (selected) or a case-insensitive substring
 * match (visible); a single segment counts only as a prefix. GetTextForReplace rejoins the parts
 * with dots.
 */
using System.Collections.Generic;

namespace FTSGUIController
{
    class MethodAutocompleteItem_Intellisense: FastColoredTextBoxNS.MethodAutocompleteItem
    {
        List<string> parts;
        public MethodAutocompleteItem_Intellisense(string text, string textForToolTip): base(text)
        {
            SetParts(text);
            ToolTipTitle = textForToolTip;
        }
        public MethodAutocompleteItem_Intellisense(string text): base(text)
        {
            SetParts(text);
        }
        public override FastColoredTextBoxNS.CompareResult Compare(string fragmentText)
        {
            string[] fragParts = fragmentText.Split(new char[] { '.' });
            if (fragParts.Length == 1)
            {
                if (parts[0].StartsWith(fragmentText) && parts.Count == 1)
                    return FastColoredTextBoxNS.CompareResult.VisibleAndSelected;
                return FastColoredTextBoxNS.CompareResult.Hidden;
            }
            else
            {
                // Example with parts [Obj, Run(x)]: "Obj.Ru" is visible and selected, "Obj.un" is
                // only visible, and "obj.Ru" is hidden. "Obj." selects it, because every string
                // starts with the empty segment.
                string first = fragParts[0];
                if (parts[0] != first)
                    return FastColoredTextBoxNS.CompareResult.Hidden;

                int fragPartsLength = fragParts.Length;
                if (fragPartsLength == 2)
                {
                    string second = fragParts[1];
                    if (parts.Count == 2 && parts[1].StartsWith(second))
                        return FastColoredTextBoxNS.CompareResult.VisibleAndSelected;
                    else if (parts.Count == 2 && parts[1].ToLower().Contains(second.ToLower()))
                        return FastColoredTextBoxNS.CompareResult.Visible;
                }
                else if (fragPartsLength == 3)
                {
                    if (parts.Count == 3)
                    {
                        string third = fragParts[2];
                        if (parts[2].StartsWith(third))
                            return FastColoredTextBoxNS.CompareResult.VisibleAndSelected;
                    }
                    if (parts.Count == 3)
                    {
                        string third = fragParts[2];
                        if (parts[2].ToLower().Contains(third.ToLower()))
                            return FastColoredTextBoxNS.CompareResult.Visible;
                    }
                }
                // A fragment of four or more segments always ends up here.
                return FastColoredTextBoxNS.CompareResult.Hidden;
            }
        }
        public override string GetTextForReplace()
        {
            return string.Join(".", parts);
        }
        public override string ToString()
        {
            if (parts.Count == 0)
                return string.Empty;
            return parts[parts.Count - 1];
        }
        public string GetPart(int index)
        {
            if (index < parts.Count)
                return parts[index];
            return string.Empty;
        }
        private void SetParts(string text)
        {
            parts = new List<string>();
            var indexSB = text.IndexOf('(');
            var indexDot = text.IndexOf('.');
            while (true)
            {
                // Splits at a dot that comes before the next "(" or has no "(" after it; otherwise
                // it takes everything through the next ")", so dots inside arguments stay in that
                // part. Example "A(x.y).B": "A(x.y)" is taken, the character after ")" is skipped,
                // and "B" is added at the end, giving [A(x.y), B].
                if ((indexSB > 0 && indexDot > 0 && (indexDot < indexSB || indexSB < 0)) || (indexSB <= 0 && indexDot > 0))
                {
                    parts.Add(text.Substring(0, indexDot));
                    text = text.Substring(indexDot + 1, text.Length - indexDot - 1);
                }
                else if (indexSB > 0)
                {
                    var endIndexSB = text.IndexOf(')');
                    parts.Add(text.Substring(0, endIndexSB + 1));
                    if (endIndexSB == text.Length - 1)
                        return;
                    // Skips the ")" and the single separator character after it.
                    text = text.Substring(endIndexSB + 2, text.Length - 2 - endIndexSB);
                }
                else
                    break;
                if (text.Length == 0)
                    return;
                // Later searches start at index 1, and a match at index 0 never splits, because
                // the tests need positions above 0.
                indexSB = text.IndexOf('(', 1);
                indexDot = text.IndexOf('.', 1);
            }
            parts.Add(text);
        }
    }
}
