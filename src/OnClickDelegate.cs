/// <summary>
/// A tap on a store group button.
/// </summary>
public delegate void OnClickDelegate(ComboStoreFrontGroupButton button);
