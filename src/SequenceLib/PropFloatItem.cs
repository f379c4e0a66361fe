/*
 * Holds a double property with an optional range, a default value and a decimal precision setting.
 * SetValue parses text, clamps numbers into MinValue..MaxValue or accepts the word "Default", then
 * stores the result in Value and raises ValueChanged. Validate checks text without changing state,
 * and it rejects out-of-range numbers rather than clamping them. AsString shows "Default" while
 * the default is both active and allowed.
 */
namespace Welvitor.SequenceLib {
		
		/// <summary>
		/// Property Float Item.  Should be a floating point number.  Possible Range and default value. 
		/// </summary>

        public class PropFloatItem : PropEditBase {
			private double m_minValue;                      // min range value
			private double m_maxValue;                      // max range value
			private bool m_bAllowDefault;                   // var state
			private bool m_bIsDefault;
			private double m_defaultValue;                  // var state
			private int m_precision;                        // Decimal precision value for formating

			private PropFloatItem(PropFloatItem src) : base(src) {
				m_minValue = src.m_minValue;
				m_maxValue = src.m_maxValue;
				m_bAllowDefault = src.m_bAllowDefault;
				m_bIsDefault = src.m_bIsDefault;
				m_defaultValue = src.m_defaultValue;
				m_precision = src.m_precision;
			}

			public PropFloatItem(string varName) : base(varName, ValidPropDataTypes.Float) {
				m_minValue = double.NegativeInfinity;
				m_maxValue = double.PositiveInfinity;
				m_bAllowDefault = false;
				m_bIsDefault = false;
				m_defaultValue = 0.0;
			}
		
			public override object Clone() {
				return new PropFloatItem(this);
			}

			public double MinValue {
				get {
					return m_minValue;
				}
				set {
					m_minValue = value;
				}
			}

			public double MaxValue {
				get {
					return m_maxValue;
				}
				set {
					m_maxValue = value;
				}
			}

			public double DefaultValue {
				get {
					return m_defaultValue;
				}
				set {
					m_defaultValue = value;
					// The default flag is set only if AllowDefault is already true, so
					// AllowDefault must be set first for AsString to show "Default".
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

			public override string AsString {
				get {
					if(m_bAllowDefault == true && m_bIsDefault == true) {
						return "Default";
					}
					return ((double)Value).ToString(); 
				}
			}

			public double GetValue {
				get {
					return (double)Value; 
				}
			}


			public void SetValue(string fValue, bool sourceIsPropEdit)
			{
				try {
					// ValueChanged in the finally block runs even on this early return and when
					// parsing throws, so the event fires for empty, null or unparsable text.
					if(fValue.Length == 0) {
						return;
					}
					char firstChar = fValue[0];
					// Numeric Range
					if(char.IsDigit(firstChar) == true || firstChar == '+' || firstChar == '-' || firstChar == '.') {
						double fVal = double.Parse(fValue);
						m_bIsDefault = false;
						// Clamps rather than rejects: with range 0..10, "12.5" is stored as 10.
						if(fVal < m_minValue) {
							fVal = m_minValue;
						}
						if(fVal > m_maxValue) {
							fVal = m_maxValue;
						}
						Value = fVal;
					}
					// Default Value
					else if (fValue == "Default") {
						m_bIsDefault = true;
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
				if(m_bAllowDefault && content == "Default") {
					return true;
				}
				double fVal = 0.0;
				try {
					fVal = double.Parse(content);
				}
				catch {
					return false;
				}
				// Unlike SetValue, out-of-range input fails here instead of being clamped.
				if(fVal < m_minValue || fVal > m_maxValue) {
					return false;
				}
				return true;
			}

			public int Precision {
				get {
					return m_precision;
				}
				set {
					m_precision = value;
                    // Clamped to 0..15: for example 20 becomes 15 and -3 becomes 0.
                    if (m_precision < 0) {
                        m_precision = 0;
                    }
                    if (m_precision > 15) {
                        m_precision = 15;
                    }
				}
			}
		}
	}
