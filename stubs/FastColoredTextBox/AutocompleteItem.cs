// Replacement of the FastColoredTextBox code editor library (FastColoredTextBoxNS), which no
// package serves: the entries of the autocomplete menu and how they match the typed fragment.
using System;

namespace FastColoredTextBoxNS
{
    public enum CompareResult
    {
        /// <summary>Not shown.</summary>
        Hidden,
        /// <summary>Shown.</summary>
        Visible,
        /// <summary>Shown and preselected.</summary>
        VisibleAndSelected
    }

    /// <summary>
    /// An entry that matches a fragment it starts with.
    /// </summary>
    public class AutocompleteItem
    {
        public AutocompleteItem(string text)
        {
            Text = text;
        }

        public string Text { get; set; }

        public string ToolTipTitle { get; set; }

        public string ToolTipText { get; set; }

        public virtual CompareResult Compare(string fragmentText)
        {
            if (Text.StartsWith(fragmentText, StringComparison.InvariantCultureIgnoreCase) && Text != fragmentText)
                return CompareResult.VisibleAndSelected;
            return CompareResult.Hidden;
        }

        public virtual string GetTextForReplace()
        {
            return Text;
        }

        public override string ToString()
        {
            return Text;
        }
    }

    /// <summary>
    /// A member entry; the program's subclass decides how it matches the fragment.
    /// </summary>
    public class MethodAutocompleteItem : AutocompleteItem
    {
        public MethodAutocompleteItem(string text) : base(text)
        {
        }
    }

    /// <summary>
    /// A code snippet; its '^' marks where the caret goes after the insertion.
    /// </summary>
    public class SnippetAutocompleteItem : AutocompleteItem
    {
        public SnippetAutocompleteItem(string snippet) : base(snippet.Replace("\r", ""))
        {
        }

        public override CompareResult Compare(string fragmentText)
        {
            if (fragmentText.Length > 0 && Text.StartsWith(fragmentText, StringComparison.InvariantCultureIgnoreCase))
                return CompareResult.Visible;
            return CompareResult.Hidden;
        }

        public override string ToString()
        {
            return Text.Replace("\n", " ").Replace("^", "");
        }
    }
}
