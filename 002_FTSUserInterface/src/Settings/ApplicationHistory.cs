using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace FTSUserInterface.Settings
{
    /// <summary>
    /// Most recently used entries, newest first; an entry added again moves to the front, and the
    /// oldest falls off past the maximum count.
    /// </summary>
    public class RecentItemList
    {
        private readonly List<string> m_items = new List<string>();

        public RecentItemList(int maximumCount)
        {
            MaximumCount = maximumCount;
        }

        public int MaximumCount { get; }

        /// <summary>
        /// The entries, newest first.
        /// </summary>
        public IList<string> List => m_items.AsReadOnly();

        public void Add(string item)
        {
            if (string.IsNullOrEmpty(item))
                return;
            Remove(item);
            m_items.Insert(0, item);
            if (m_items.Count > MaximumCount)
                m_items.RemoveRange(MaximumCount, m_items.Count - MaximumCount);
        }

        public bool Remove(string item)
        {
            return m_items.RemoveAll(existing => string.Equals(existing, item, StringComparison.OrdinalIgnoreCase)) > 0;
        }

        public bool Contains(string item)
        {
            return m_items.Any(existing => string.Equals(existing, item, StringComparison.OrdinalIgnoreCase));
        }

        public void Clear()
        {
            m_items.Clear();
        }
    }

    /// <summary>
    /// What the program remembers between runs: the spectrum and script files last opened and the
    /// folders last used for auto-saving, kept in an XML file in the application data folder.
    /// </summary>
    public class ApplicationHistory
    {
        private const int MaximumNumberOfEntries = 10;

        public string FileName { get; } = RalleLin.ApplicationData.GetApplicationDataFolder() + "ApplicationHistory.xml";

        public RecentItemList RecentSpectrumFiles { get; } = new RecentItemList(MaximumNumberOfEntries);

        public RecentItemList RecentScriptFiles { get; } = new RecentItemList(MaximumNumberOfEntries);

        public RecentItemList RecentAutoSaveDirectories { get; } = new RecentItemList(MaximumNumberOfEntries);

        /// <summary>
        /// A missing file leaves the history empty.
        /// </summary>
        public void LoadFromFile()
        {
            if (!File.Exists(FileName))
                return;
            XElement root = XDocument.Load(FileName).Root;
            Read(root, nameof(RecentSpectrumFiles), RecentSpectrumFiles);
            Read(root, nameof(RecentScriptFiles), RecentScriptFiles);
            Read(root, nameof(RecentAutoSaveDirectories), RecentAutoSaveDirectories);
        }

        public void SaveToFile()
        {
            var root = new XElement(nameof(ApplicationHistory),
                Write(nameof(RecentSpectrumFiles), RecentSpectrumFiles),
                Write(nameof(RecentScriptFiles), RecentScriptFiles),
                Write(nameof(RecentAutoSaveDirectories), RecentAutoSaveDirectories));
            new XDocument(root).Save(FileName);
        }

        private static void Read(XElement root, string name, RecentItemList list)
        {
            list.Clear();
            XElement element = root?.Element(name);
            if (null == element)
                return;
            // Stored newest first, so adding from the oldest restores the order.
            foreach (XElement item in element.Elements("Item").Reverse())
                list.Add(item.Value);
        }

        private static XElement Write(string name, RecentItemList list)
        {
            return new XElement(name, list.List.Select(item => new XElement("Item", item)));
        }
    }
}
