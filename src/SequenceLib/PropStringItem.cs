/*
 * String property with optional rules against empty text and a character limit. SetValue and the
 * AllowEmpty and MaxChars setters keep the stored value within those rules, and Password-typed
 * items are masked when shown.
 */
namespace Welvitor.SequenceLib
{
	/// <summary>
	/// Editor control object for string properties.
	/// </summary>
	public class PropStringItem : PropEditBase
	{
		private bool m_allowEmpty = true;
		private int m_maxChars = int.MaxValue;

        private PropStringItem(PropStringItem src)
            : base(src)
        {
            m_allowEmpty = src.m_allowEmpty;
            m_maxChars = src.m_maxChars;
        }

		public PropStringItem(string varName, ValidPropDataTypes dataType)
			: base(varName, dataType)
		{
			switch (dataType)
			{
				case	ValidPropDataTypes.Category:
				case	ValidPropDataTypes.String:
				case	ValidPropDataTypes.IpAddress:
				case	ValidPropDataTypes.Url:
				case	ValidPropDataTypes.Password:
				case	ValidPropDataTypes.Integer:
				case	ValidPropDataTypes.Float:
				case	ValidPropDataTypes.Bool:
				case	ValidPropDataTypes.Enum:
						break;
			}
		}

		public override object Clone() 
		{
			return new PropStringItem(this);
		}

		#region Accessors
		public override string AsString
		{
			get
			{
				if (DataType == ValidPropDataTypes.Password)
                {
                    string str = (string)Value;
                    // The mask has a fixed length, so the real password length is not shown.
                    return (str.Length == 0) ? "" : "*****";
                }
				return (string)Value;
			}
		}
		public string GetValue
		{
			get { return (string)Value;}
		}
		public void SetValue(string sValue, bool sourceIsPropEdit)
		{
			// When empty values are disallowed, empty input is dropped without being stored and
			// without raising VariableChanged.
			if (!m_allowEmpty && sValue.Length == 0)
				return;

			// Example: with MaxChars 4, "abcdef" is stored as "abcd".
			if (sValue.Length > m_maxChars)
				sValue = sValue.Substring(0, m_maxChars);
				this.Value = sValue;
			ValueChanged(sourceIsPropEdit);
		}
		internal override void Update(string content)
		{
			SetValue(content, true);
		}
		internal override bool Validate(string content)
		{
			// The check runs on trimmed text, so "  " fails here when empty is disallowed, while
			// SetValue tests only the untrimmed length.
			content = content.Trim();
			if (content.Length == 0 && !m_allowEmpty)
				return false;
			return true;
		}
        #endregion

        #region Xml Support
        public bool AllowEmpty
		{
			get { return m_allowEmpty; }
			set 
			{
				// Turning AllowEmpty off while the value is empty stores "-", so the current value
				// meets the new rule.
				if (!value && ((string)this.Value).Length == 0)
					this.Value = "-";
				m_allowEmpty = value;
			}
		}
		public int MaxChars
		{
			get { return m_maxChars;}
            set
            {
                m_maxChars = value;
                // A limit below 1 becomes 1, and a longer current value is cut; e.g. setting
                // MaxChars to 0 on "abc" leaves "a".
                if (m_maxChars < 1)
                    m_maxChars = 1;
                if (((string)this.Value).Length > m_maxChars)
                    this.Value = ((string)this.Value).Substring(0, m_maxChars);
            }
		}	

		#endregion
	}
}
