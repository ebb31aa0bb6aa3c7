/*
 * Shows a spinning loading indicator over the UI. Awake loads the prefab from Resources. Show
 * creates a copy under the UIRoot's PanelCenter child and finds its Circle child. Update turns
 * that ring each frame while the copy exists. Hide destroys it.
 */
using UnityEngine;

public class PLLoading : MonoBehaviour
{
    private GameObject LoadingPrefab;
    private GameObject LoadingObject;

    private GameObject Ring;

    protected static System.WeakReference s_Instance = new System.WeakReference(null);
    void Awake()
    {
        s_Instance.Target = this;

        // Resources
        LoadingPrefab = Resources.Load("NewUI/Prefab/Loading_Circle") as GameObject;
    }

    public void Show()
    {
        GameObject UIRoot = FindObjectOfType<UIRoot>().gameObject;

        // 생성하고 부모 명시
        LoadingObject = Instantiate(LoadingPrefab);
        LoadingObject.transform.parent = PLUtil.GetChild(UIRoot.transform, "PanelCenter").transform;
        // Position and scale are reset after reparenting so that the indicator sits at the panel's
        // center at unit scale.
        LoadingObject.transform.localPosition = Vector3.zero;
        LoadingObject.transform.localScale = Vector3.one;

        Ring = PLUtil.GetChild(LoadingObject.transform, "Circle");
    }

    public void Hide()
    {
        // A destroyed Unity object compares equal to null, so Hide does nothing when no indicator
        // is shown.
        if (LoadingObject == null) return;

        Destroy(LoadingObject);
    }

    private void Update()
    {
        if (LoadingObject == null) return;

        // Turns the ring at 200 degrees per second by lowering its Z angle each frame.
        Ring.transform.localRotation = Quaternion.Euler(new Vector3(Ring.transform.localRotation.eulerAngles.x,
                                                            Ring.transform.localRotation.eulerAngles.y,
                                                            Ring.transform.localRotation.eulerAngles.z - Time.deltaTime * 200));
    }

    static public PLLoading Instance
    {
        get { return (PLLoading)s_Instance.Target; }
    }
}
