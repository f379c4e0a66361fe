/*
 * Holds an int property with an optional range, a default value and an "Infinite" state. SetValue
 * parses text, clamps numbers into MinValue..MaxValue, maps "Infinite" to int.MaxValue and
 * "Default" to DefaultValue. It then raises ValueChanged in every case, including empty or
 * unparsable text. Validate checks text without changing state. Each branch of SetValue sets at
 * most one of the infinite and default flags and clears the other.
 */
namespace Welvitor.SequenceLib {
		/// <summary>
		/// Property Integer Item.  Should be an integer.  Possible Range and default value. 
		/// </summary>
		
		public class PropIntegerItem : PropEditBase {
			private int     m_minValue;                     // min range value
			private int     m_maxValue;                     // max range value
			private bool    m_bAllowInfinite;
			private bool    m_bIsInfinite;
			private bool    m_bAllowDefault;                // var state
			private bool    m_bIsDefault;
			private int     m_defaultValue;                 // var state

			private PropIntegerItem(PropIntegerItem src) : base(src) {
				m_minValue = src.m_minValue;
				m_maxValue = src.m_maxValue;
				m_bAllowInfinite = src.m_bAllowInfinite;
				m_bIsInfinite = src.m_bIsInfinite;
				m_bAllowDefault = src.m_bAllowDefault;
				m_defaultValue = src.m_defaultValue;
				m_bIsDefault = src.m_bIsDefault;
			}

			public PropIntegerItem(string varName) : base(varName, ValidPropDataTypes.Integer) {
				m_minValue = int.MinValue;
				m_maxValue = int.MaxValue;
				m_bAllowInfinite = false;
				m_bIsInfinite = false;
				m_bAllowDefault = false;
				m_bIsDefault = false;
				m_defaultValue = 0;
			}

			public override object Clone() {
				return new PropIntegerItem(this);
			}
		
			public int MinValue {
				get {
					return m_minValue;
				}
				set {
					m_minValue = value;
				}
			}

			public int MaxValue {
				get {
					return m_maxValue;
				}
				set {
					m_maxValue = value;
				}
			}

			public int DefaultValue {
				get {
					return m_defaultValue;
				}
				set {
					m_defaultValue = value;
					// The default flag is set only if AllowDefault is already true, so set
					// AllowDefault first.
					if(m_bAllowDefault == true) {
						m_bIsDefault = true;
					}
					Value = m_defaultValue;
				}
			}

            public bool AllowDefault {
                get {
                    return m_bAllowDefault;
                }
                set {
                    m_bAllowDefault = value;
                }
            }

			public bool AllowInfinite {
				get {
					return m_bAllowInfinite;
				}
				set {
					m_bAllowInfinite = value;
				}
			}

			public override string AsString {
				get {
					if(m_bAllowDefault == true && m_bIsDefault == true) {
						return "Default";
					}
					// Default is checked first, so if both flags were set the text would read
					// "Default".
					if(m_bAllowInfinite == true && m_bIsInfinite == true) {
						return "Infinite";
					}
					return ((int)Value).ToString(); 
				}
			}

			public int GetValue {
				get {
					return (int)Value; 
				}
			}

		
			public void SetValue(string iValue, bool sourceIsPropEdit)
			{
				try {
					if(iValue.Length == 0) {
						return;
					}
					char firstChar = iValue[0];
					// Numeric Range
					if(char.IsDigit(firstChar) == true || firstChar == '+' || firstChar == '-') {
						int iVal = int.Parse(iValue);
						m_bIsInfinite = false;
						m_bIsDefault = false;
						// Example: range 1..100, "250" stores 100 and "-5" stores 1.
						if(iVal < m_minValue) {
							iVal = m_minValue;
						}
						if(iVal > m_maxValue) {
							iVal = m_maxValue;
						}
						Value = iVal;
					}
					// Infinite Value
					else if (iValue == "Infinite") {
						m_bIsDefault = false;
						m_bIsInfinite = true;
						// Infinite is stored as int.MaxValue; the flag, not the number, makes
						// AsString show "Infinite".
						Value = int.MaxValue;
					}
					// Default Value
					else if (iValue == "Default") {
						m_bIsDefault = true;
						m_bIsInfinite = false;
						Value = m_defaultValue;
					}
				}
				catch {
				}
				finally {
					ValueChanged(sourceIsPropEdit);
				}
			}
		
			internal override void Update(string content)
			{
				SetValue(content, true);
			}

			internal override bool Validate(string content)
			{
				if(m_bAllowInfinite && content == "Infinite") {
					return true;
				}
				if(m_bAllowDefault && content == "Default") {
					return true;
				}
				int iVal = 0;
				try {
					iVal = int.Parse(content);
				}
				catch {
					return false;
				}
				// With AllowInfinite, int.MaxValue and int.MinValue pass even outside the
				// configured range.
				if(m_bAllowInfinite) {
					if(iVal == int.MaxValue || iVal == int.MinValue) {
						return true;
					}
				}
				// Other numbers outside the range fail instead of being clamped as they are in
				// SetValue.
				if(iVal < m_minValue || iVal > m_maxValue) {
					return false;
				}
				return true;
			}
		}
	}
