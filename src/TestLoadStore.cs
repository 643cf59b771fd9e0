/*
 * On start, moves the cloned bottom GUI to z 100 and disables its BottomRight child; the button
 * handler loads the store scene.
 */
using UnityEngine;

public class TestLoadStore : MonoBehaviour {

	
    void Start()
    {
        Transform a = transform.Find("CommonGUI_lightBottom(Clone)");
        a.position = new Vector3(0, 0, 100f);
        a.FindChild("BottomRight").gameObject.SetActiveRecursively(false);
    }

    private void OnButtonLoadStore()
    {
        Application.LoadLevel("store");
    }
}
