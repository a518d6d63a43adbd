/*
 * Fills a script editor's autocomplete menu. RebuildMenu styles the menu and gathers items:
 * control-flow snippets when the script type is C#, and the name of each exported enum and each of
 * its members from the assembly defining IUserInterface. It also adds items for the members of
 * four interfaces, built by AutoCompleteGenerator under a script variable name. The finished list
 * replaces the menu's items in one call, and the search pattern is set last.
 */
using FastColoredTextBoxNS;
using FTSUserInterface.Scripting;
using FTSGUIController.Scripting;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace FTSGUIController
{
	class ScriptEditor_AutoComplete
	{
		public ScriptEditor_AutoComplete(AutocompleteMenu menu)
		{
			m_menu = menu;
			// Defaults to C#, so snippets are included unless ScriptType is changed before
			// RebuildMenu.
			m_scriptType = ScriptType.CSharp;

		}

        public void Clear()
        {
        }

        public void Add(IList items)
        {
        }


		public ScriptType ScriptType
		{
			get { return m_scriptType; }
			set { m_scriptType = value; }
		}

		public void RebuildMenu()
		{
			m_menu.BackColor = Color.White;
			m_menu.ForeColor = Color.Black;
			m_menu.AllowTabKey = true;
			m_menu.ShowItemToolTips = true;
			
			List<AutocompleteItem> itemList = new List<AutocompleteItem>();
			if (ScriptType.CSharp == m_scriptType)
				AddSnippets_CSharp(itemList);

			var assembly = Assembly.GetAssembly(typeof(RalleLin.IUserInterface));
			Type[] types = assembly.GetExportedTypes();
			for (int i = 0; i < types.Length; i++)
			{
				Type t = types[i];
				if (t.IsEnum)
				{
					itemList.Add(new MethodAutocompleteItem_Intellisense(t.Name));

					FieldInfo[] fieldInfoArray = t.GetFields();
					for (int j = 0; j < fieldInfoArray.Length; j++)
					{
						FieldInfo fieldInfo = fieldInfoArray[j];
						// GetFields also returns the hidden instance field value__ that stores an
						// enum's underlying value, so it is skipped; only the named constants
						// remain.
						if (!fieldInfo.Name.Equals("value__"))
						{
							itemList.Add(new MethodAutocompleteItem_Intellisense(t.Name + "." + fieldInfo.Name));
						}
					}
				}
			}

			AutoCompleteGenerator generator = new AutoCompleteGenerator();
			itemList.AddRange(
				generator.GenerateObjectMethodsAndProperties(typeof(RalleLin.IScriptEngine), "_script"));
			itemList.AddRange(
				generator.GenerateObjectMethodsAndProperties(typeof(RalleLin.IUserInterface), "_gui"));
			itemList.AddRange(
				generator.GenerateObjectMethodsAndProperties(typeof(RalleLin.IDeviceManager), "_deviceMgr"));
			itemList.AddRange(
				generator.GenerateObjectMethodsAndProperties(typeof(RalleLin.ITraceMath), "_math"));

			// Replaces rather than appends, so calling RebuildMenu again does not duplicate
			// entries.
			m_menu.Items.SetAutocompleteItems(itemList);
			// Characters matching this pattern count as part of the fragment being completed, so
			// "_gui.Se" is matched whole, dot included.
			m_menu.SearchPattern = @"[\w\.:=!<>]"; 
		}

		void AddSnippets_CSharp(List<AutocompleteItem> itemList)
		{

			// In FastColoredTextBox snippets, ^ marks where the caret lands after insertion, and
			// \n breaks the snippet into lines.
			foreach (var snippet in new string[] { "if(^)\n{\n\n}"
													,"if(^)\n{\n\n}\nelse\n{\n\n}"
													,"for(^;;)\n{\n\n}"
													,"while(^)\n{\n\n}"
													,"do\n{\n^\n}while();"
													,"switch(^)\n{\ncase : break;\n}" })
			{
				itemList.Add(new SnippetAutocompleteItem(snippet));
			}
		}

		void AddSnippets_Python(List<AutocompleteItem> itemList)
		{

		}


		private ScriptType m_scriptType;
		private AutocompleteMenu m_menu;
	}
}
