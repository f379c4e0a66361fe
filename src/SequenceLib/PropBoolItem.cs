/*
 * Boolean property whose text form is "yes" or "no"; Update parses the same words, so a value
 * written by AsString reads back unchanged.
 */
namespace Welvitor.SequenceLib
{
	public class PropBoolItem : PropEditBase
	{
		private PropBoolItem(PropBoolItem src)
			: base(src)
		{}

		public PropBoolItem(string varName)
			: base(varName, ValidPropDataTypes.Bool)
		{}

        public override object Clone()
        {
            return new PropBoolItem(this); 
        }
		public void SetValue(bool bValue, bool sourceIsPropEdit)
		{
			this.Value = bValue;
			ValueChanged(sourceIsPropEdit);
		}
		internal override void Update(string content)
		{
			// Any text other than exactly "yes", including "Yes" or "true", yields false.
			SetValue((content == "yes"), true);
		}

		#region Accessors
		public bool  GetValue 
		{
			get {return (bool)Value;}
		}
        public override string AsString 
		{
			get
			{
				return ((bool)Value ? "yes" : "no");
			}
		}
		#endregion
	}
}
