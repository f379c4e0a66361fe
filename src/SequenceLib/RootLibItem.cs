/*
 * Root library item in System mode: registers its id as a category and a boolean active property
 * that defaults to true.
 */
namespace Welvitor.SequenceLib {
	public class RootLibItem : LibItem {
		public RootLibItem(SequenceLibrary parent,
							string id,
							string version)
							:base(parent, 
									id,
									version,
									TestExeMode.System) {
			AddCategory(id);

			AddBoolProperty(s_activeVar, Parent.ActiveLabel, Parent.ActiveTooltip, true);
		}
	}
}
