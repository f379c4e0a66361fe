using System;

namespace Welvitor.SequenceLib
{
	/// <summary>
	/// Base class for property classes used throughout the user interface.
	/// </summary>
	public class PropDataBase 
	{
		//Variable name to use for Xml reader or the session log.
		string m_varName = null;
		
		//Value of the property.
		object m_value;

		//Data type identifier (one of the xml list types).
		ValidPropDataTypes m_dataType;

		/// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="src"></param>
		protected PropDataBase(PropDataBase src)
		{
			// The value is shared by reference. For the strings and boxed values created below,
			// that behaves as a copy.
			m_varName = src.m_varName;
			m_value	= src.m_value;
			m_dataType = src.m_dataType;
		}

		/// <summary>
		/// Initializes a new instance of the class.
		/// </summary>
		/// <param name="varName">Variable name identifying this object.</param>
		/// <param name="dataType">DOM object type attribute value.</param>
		protected PropDataBase(string varName, ValidPropDataTypes dataType)
		{
			m_varName = varName;
			m_dataType = dataType;
			// Each type starts with a typed empty value so the casts in ToString and AsString
			// succeed. Types not listed leave the value null.
			switch (m_dataType)
			{
				case ValidPropDataTypes.Category:
					m_value = null;
					break;

				case	ValidPropDataTypes.String:
				case	ValidPropDataTypes.IpAddress:
				case	ValidPropDataTypes.Url:
				case	ValidPropDataTypes.Password:
				case	ValidPropDataTypes.Enum:
						m_value = "";
						break;

				case	ValidPropDataTypes.Integer:
						m_value = 0;
						break;

				case	ValidPropDataTypes.Float:
						m_value = 0.0;
						break;

				case	ValidPropDataTypes.Bool:
						m_value = false;
						break;
			}
		}

		/// <summary>
		/// Clone method providing copy-by-value semantics for PropDataBase objects.
		/// </summary>
		public virtual object Clone()
		{
			return new PropDataBase(this);
		}

		/// <summary>
		/// Overriden to provide output formatting through the useful ToString() API.
		/// </summary>
		public override string ToString()
		{
			string returnValue = null;

			// Bool differs between the two formatters: "true"/"false" here, "1"/"0" in the base
			// AsString.
			switch (m_dataType)
			{
				case ValidPropDataTypes.Category:
				case	ValidPropDataTypes.String:
				case	ValidPropDataTypes.IpAddress:
				case	ValidPropDataTypes.Url:
				case	ValidPropDataTypes.Enum:
						returnValue = (string)m_value;
						break;

				case	ValidPropDataTypes.Password:
						returnValue = (string)m_value;
						break;

				case	ValidPropDataTypes.Integer:
						// Goes through the virtual AsString so that a subclass's format is used.
						returnValue = this.AsString;
						break;

				case	ValidPropDataTypes.Float:
						returnValue = this.AsString;
						break;

				case	ValidPropDataTypes.Bool:
						returnValue = ((bool)m_value) ? "true" : "false";
						break;
			}
			return returnValue;
		}

		#region Accessors

		/// <summary>
		/// Accessor for the data type enumeration (one of the xml schema property base
		/// types)
		/// </summary>
		public ValidPropDataTypes DataType
		{
			get {return m_dataType;}
		}

		/// <summary>
		/// Accessor for the variable name.
		/// </summary>
		public string Variable
		{
			get { return m_varName;}
		}

		/// <summary>
		/// Accessor property returning the generic object value.
		/// </summary>
		public object Value 
		{
			get {return m_value;}
            // The setter does no type check; a value that doesn't match DataType makes the casts
            // in AsString and ToString throw InvalidCastException.
            set { m_value = value; }
		}

		/// <summary>
		/// Derived class accessor property returning the value as a string. The
		/// derived class controls the format base of the value.
		/// </summary>
		public virtual string AsString 
		{
			get
			{
				string returnValue = null;
				switch (m_dataType)
				{
					case ValidPropDataTypes.Category:
						returnValue = m_varName; 
						break;

					case	ValidPropDataTypes.String:
					case	ValidPropDataTypes.IpAddress:
					case	ValidPropDataTypes.Url:
					case	ValidPropDataTypes.Password:
					case	ValidPropDataTypes.Enum:
							returnValue = (string)m_value;
							break;

					case	ValidPropDataTypes.Integer:
							returnValue = ((int)m_value).ToString(); 
							break;

					case	ValidPropDataTypes.Float:
							// "f" uses the current culture, e.g. 2.5 gives "2.50" under en-US.
							returnValue = ((double)m_value).ToString("f"); 
							break;

					case	ValidPropDataTypes.Bool:
							returnValue = (((bool)m_value))?"1":"0"; 
							break;
				}
				return returnValue;
			}
		}
			
		#endregion // Accessors
	}
}
