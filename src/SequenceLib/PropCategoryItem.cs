/*
 * Category header in a property list; its value stays null and AsString returns its name.
 */
namespace Welvitor.SequenceLib
{
	public sealed class PropCategoryItem : PropEditBase
	{
		private PropCategoryItem(PropCategoryItem src)
			: base(src)
		{}

		public PropCategoryItem(string name)
			: base(name, ValidPropDataTypes.Category)
		{}

		public override object Clone()
		{
     		return new PropCategoryItem(this);
		}

	}
}
