using UnityEngine;

// this object is created with the help of AssemblySettingsManager.
// We should check for it existing at the begining of every method or 
// constructor, which is using this class.
// We should not check for existing of this object in the constructor of
// singleton, because it can occur exception, because this class might be 
// initialized in the  constructor of singleton.
internal class AssemblySettingsContainer : ScriptableObject {
	public AssemblySettings _data;

	/// <summary>
	/// Runs whenever the asset is loaded or created, so the flag is reapplied every time, not
	/// stored once.
	/// </summary>
	protected virtual void OnEnable() {
		// this object is not editable in the inspector
		hideFlags = HideFlags.NotEditable;
	}
}
