/*
 * Adds a label, tooltip and owning collection to a property value. Changes are reported through
 * the owner's VariableChanged event, and subclasses override Validate and Update to handle editor
 * input.
 */
using System.Runtime.InteropServices;

namespace Welvitor.SequenceLib
{
	[System.Runtime.InteropServices.ComVisibleAttribute(false)]
	public class PropEditBase : PropDataBase
	{
		string m_label = null;
		string m_toolTip = ""; 

		PropDataCollection m_parent = null;

		protected PropEditBase(string varName, ValidPropDataTypes dataType)
			: base(varName, dataType)
		{
			// The label defaults to the variable name until a caller sets it.
			m_label = varName;
		}

		protected PropEditBase(PropEditBase src)
			: base(src)
		{
			m_label = src.m_label;
			m_toolTip = src.m_toolTip;
			// A copy keeps the source's owner until PropDataCollection.Add reassigns Parent, as
			// PropDataCollection.Clone does.
			m_parent = src.m_parent;
		}

        public override object Clone()
        {
            return new PropEditBase(this);
        }

		#region Accessors

		public string  Label 
		{
			get {return m_label;}
            set { m_label = value; }
		}

		public string  ToolTip 
		{
			get {return m_toolTip;}
            set { m_toolTip = value; }
		}

		protected void ValueChanged(bool sourceIsPropEdit)
		{
			// An item not yet added to a collection changes without raising any event.
			if (this.m_parent != null)
				this.m_parent.CallVariableChanged(this, sourceIsPropEdit);
		}

		internal PropDataCollection Parent
		{
			get {return this.m_parent;}
            set { this.m_parent = value; }
		}

		internal virtual void Update(string content)
		{
		}

		internal virtual bool Validate(string content)
		{
			return true;
		}

		#endregion
	}
}
