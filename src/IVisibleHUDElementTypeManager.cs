/*
 * Three collections of HUD element types, split into visible, hidden and disabled, plus one call
 * that clears all of them.
 */
using System.Collections.Generic;

public interface IVisibleHUDElementTypeManager
{
	ICollection<EHUDElementType> VisibleHUDElements { get; }

	ICollection<EHUDElementType> HiddenHUDElements { get; }

	ICollection<EHUDElementType> DisabledHUDElements { get; }

	void ClearAllHUDElementsLists();
}
