/*
 * Holds a choice from a list of display names, each paired by position with a stored value string.
 * Assign installs the lists and tries to keep the earlier choice selected. SetValue or Update
 * picks an entry by name, stores its paired value in Value and raises ValueChanged. An index of -1
 * means no list is installed, and AsString and CurrentName then return an empty string.
 */
namespace Welvitor.SequenceLib {
		
		/// <summary>
		/// Property Enumeration Item.  Enumeration of possible values, give a range of values and a default value. 
		/// </summary>

		public class PropEnumItem : PropEditBase {
			private int m_index;
			private string[] m_names;
			private string[] m_values;
			/// <summary>
			/// Last name picked through SetValue; Assign uses it to find the same entry again in a
			/// new list.
			/// </summary>
			private string	m_shadowItem;

			private PropEnumItem(PropEnumItem src) : base(src) {
				m_index = src.m_index;
				m_names = src.m_names;
				m_values = src.m_values;
				m_shadowItem = src.m_shadowItem;
			}
		
			public PropEnumItem(string varName) : base(varName, ValidPropDataTypes.Enum) {
				m_index = -1;
				m_names = null;
				m_values = null;
				m_shadowItem = null;
			}
		
			public override object Clone() {
				return new PropEnumItem(this);
			}

			public override string AsString {
				get {
					if(m_index < 0) {
						return "";
					}
					return m_names[m_index];
				}
			}

			public override string ToString() {
				return AsString;
			}

			public string GetValue {
				get {
					return (string)Value; 
				}
			}
		
			public void SetValue(string name, bool sourceIsPropEdit)
			{
				// With no list installed (index -1) or an empty name, nothing changes and no event
				// is raised.
				if(m_index < 0 || name == null || name.Length == 0) {
					return;
				}
				int i = m_index;
				m_index = 0;
				while(m_index < m_names.Length && name != m_names[m_index]) {
					++m_index;
				}
				// No match: the earlier index is restored and ValueChanged is not raised.
				if(m_index == m_names.Length) {
					m_index = i;
					return;
				}
				Value = m_values[m_index];
				m_shadowItem = name;
				ValueChanged(sourceIsPropEdit);
			}

			internal override void Update(string content)
			{
				SetValue(content, true);
			}
		
			public void Assign(string[] names, string[] values)
			{
				m_names = names;
				m_values = values;
				if(m_names == null || m_names.Length == 0) {
					m_index = -1;
					m_shadowItem = null;
				}
				else {
					// Example: earlier pick "B" and new names {"A","B"} give index 1; if "B" is
					// absent, the index falls back to 0 and the remembered name is cleared.
					if(m_shadowItem != null) {
						m_index = 0;
						bool located = false;
						foreach(string name in m_names) {
							if(name == m_shadowItem) {
								located = true;
								break;
							}
							++m_index;
						}
						if(located == false) {
							m_index = 0;
							m_shadowItem = null;
						}
					}
					else {
						m_index = 0;
						m_shadowItem = null;
					}
				}
				ValueChanged(false);
			}

			public string[] Names {
				get {
					return m_names;
				}
			}

			public string CurrentName {
				get {
					if(m_index < 0) {
						return "";
					}
					return m_names[m_index];
				}
			}

			public int Index {
				get { 
					return m_index; 
				}
			}
		}	
	}
